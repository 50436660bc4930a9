/*
 * Asks a remote license server what state this machine's license is in and turns the answer into a
 * ValidateLicenseResult. ValidateLicense builds a LicenseRequest from the Windows serial number
 * and host name supplied by Tools. It hands that request to GetLicenseFromServer for one blocking
 * HTTP POST. It then maps the numeric license type in the reply onto enumlicenseState and copies
 * the contact details across. No state is kept between calls, and each validation opens its own
 * HttpClient.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using EvmeFen.License.Model;
using System.Web.Script.Serialization;

namespace EvmeFen.License
{
    public class LicenseController
    {

        /// <summary>
        /// A refusal from the server does not throw. A failed HTTP status or an IsSuccess of false
        /// yields LicenseState Error with the reason in errorMessage. Network or URI exceptions
        /// from GetLicenseFromServer are not caught and reach the caller.
        /// </summary>
        public ValidateLicenseResult ValidateLicense(string productCode, string server, string requestURI)
        {
            //validate device in server
            var request = new LicenseRequest();
            // The operating system's WMI serial number serves as the device identifier, paired
            // with the machine name, so every call from one Windows installation sends the same
            // DeviceID.
            request.DeviceID = Tools.GetWindowSerialFromManagement();
            request.DeviceName = Tools.GetWindowsHostname(); 

            // The key is a fixed literal here; only ProductCode comes from the caller.
            request.Key = "YOUR_LICENSE_KEY";
            request.ProductCode = productCode;

            // A second controller is created only to reach the private GetLicenseFromServer; the
            // class holds no fields, so this behaves the same as calling it on the current
            // instance.
            LicenseController lc = new LicenseController();
            LicenseResponse response = new LicenseResponse();
            ValidateLicenseResult vlUserlicense = new ValidateLicenseResult();
            response = lc.GetLicenseFromServer(request, server, requestURI);

            // Only IsSuccess decides the path; when it is false, the reply's license type is
            // ignored.
            if (response.IsSuccess == true)
            {
                // LicenseTypeID is matched against the enum's integer values: 1 Expired, 2 Trial,
                // 3 Fixed, 4 Subscription, 5 TrialExpired. For example, a reply with LicenseTypeID
                // 2 sets Trial and copies the expiry date and all seven contact fields.
                switch (response.LicenseTypeID)
                {
                    case (int)enumlicenseState.Expired:
                        vlUserlicense.LicenseState = enumlicenseState.Expired;
                        vlUserlicense.ExpiryDate = response.ExpiryDate;
                        vlUserlicense.ResellerName = response.ResellerName;
                        vlUserlicense.ClientName = response.ClientName;
                        vlUserlicense.SalesEmailAddress = response.SalesContactEmail;
                        vlUserlicense.SupportEmailAddress = response.SupportContactEmail;
                        vlUserlicense.SalesPhoneNumber = response.SalesContactPhone;
                        vlUserlicense.SupportPhoneNumber = response.SupportContactPhone;
                        vlUserlicense.WebAddress = response.WebAddress;
                        return vlUserlicense;
                    case (int)enumlicenseState.Trial:
                        vlUserlicense.LicenseState = enumlicenseState.Trial;
                        vlUserlicense.ExpiryDate = response.ExpiryDate;
                        vlUserlicense.ResellerName = response.ResellerName;
                        vlUserlicense.ClientName = response.ClientName;
                        vlUserlicense.SalesEmailAddress = response.SalesContactEmail;
                        vlUserlicense.SupportEmailAddress = response.SupportContactEmail;
                        vlUserlicense.SalesPhoneNumber = response.SalesContactPhone;
                        vlUserlicense.SupportPhoneNumber = response.SupportContactPhone;
                        vlUserlicense.WebAddress = response.WebAddress;
                        return vlUserlicense;
                    case (int)enumlicenseState.Fixed:
                        vlUserlicense.LicenseState = enumlicenseState.Fixed;
                        vlUserlicense.ExpiryDate = response.ExpiryDate;
                        vlUserlicense.ResellerName = response.ResellerName;
                        vlUserlicense.ClientName = response.ClientName;
                        vlUserlicense.SalesEmailAddress = response.SalesContactEmail;
                        vlUserlicense.SupportEmailAddress = response.SupportContactEmail;
                        vlUserlicense.SalesPhoneNumber = response.SalesContactPhone;
                        vlUserlicense.SupportPhoneNumber = response.SupportContactPhone;
                        vlUserlicense.WebAddress = response.WebAddress;
                        return vlUserlicense;
                    case (int)enumlicenseState.Subscription:
                        vlUserlicense.LicenseState = enumlicenseState.Subscription;
                        vlUserlicense.ExpiryDate = response.ExpiryDate;
                        vlUserlicense.ResellerName = response.ResellerName;
                        vlUserlicense.ClientName = response.ClientName;
                        vlUserlicense.SalesEmailAddress = response.SalesContactEmail;
                        vlUserlicense.SupportEmailAddress = response.SupportContactEmail;
                        vlUserlicense.SalesPhoneNumber = response.SalesContactPhone;
                        vlUserlicense.SupportPhoneNumber = response.SupportContactPhone;
                        vlUserlicense.WebAddress = response.WebAddress;
                        return vlUserlicense;
                    case (int)enumlicenseState.TrialExpired:
                        vlUserlicense.LicenseState = enumlicenseState.TrialExpired;
                        vlUserlicense.ExpiryDate = response.ExpiryDate;
                        vlUserlicense.ResellerName = response.ResellerName;
                        vlUserlicense.ClientName = response.ClientName;
                        vlUserlicense.SalesEmailAddress = response.SalesContactEmail;
                        vlUserlicense.SupportEmailAddress = response.SupportContactEmail;
                        vlUserlicense.SalesPhoneNumber = response.SalesContactPhone;
                        vlUserlicense.SupportPhoneNumber = response.SupportContactPhone;
                        vlUserlicense.WebAddress = response.WebAddress;
                        return vlUserlicense;
                    // Any other number gives Error, with ExpiryDate at DateTime.MinValue and every
                    // text field empty. That includes 0, which is Error's own value, or a value
                    // such as 9.
                    default:
                        vlUserlicense.LicenseState = enumlicenseState.Error;
                        vlUserlicense.ExpiryDate = DateTime.MinValue;
                        vlUserlicense.ResellerName = string.Empty;
                        vlUserlicense.ClientName = string.Empty;
                        vlUserlicense.SalesEmailAddress = string.Empty;
                        vlUserlicense.SupportEmailAddress = string.Empty;
                        vlUserlicense.SalesPhoneNumber = string.Empty;
                        vlUserlicense.SupportPhoneNumber = string.Empty;
                        vlUserlicense.WebAddress = string.Empty;
                        return vlUserlicense;
                }
            }
            else
            {
                vlUserlicense.LicenseState = enumlicenseState.Error;
                vlUserlicense.ExpiryDate = DateTime.MinValue;
                // For an HTTP failure this holds the status reason phrase, such as "Not Found" for
                // a 404. The contact fields stay as the new ValidateLicenseResult had them.
                vlUserlicense.errorMessage = response.SuccessMessage;
            }
            return vlUserlicense;
        }


        /// <summary>
        /// Sends one synchronous POST to requestURI under serverAddress and returns the parsed
        /// reply. When the status code is not a success code, it returns a LicenseResponse with
        /// IsSuccess false and the reason phrase instead.
        /// </summary>
        private LicenseResponse GetLicenseFromServer(LicenseRequest request, string serverAddress, string requestURI)
        {
            string json = string.Empty;
            LicenseResponse response = new LicenseResponse();
            // The client is disposed at the end of each call, so no connection is reused between
            // validations.
            using (var client = new HttpClient())
            {
                // new Uri throws for a null or relative address before any request is sent;
                // requestURI is then resolved against this base.
                client.BaseAddress = new Uri(serverAddress);
                var s = new JavaScriptSerializer();
                // The request is first serialized to JSON text, and PostAsJsonAsync encodes that
                // text again, so the body is a JSON string literal wrapping the request. Blocking
                // on .Result makes the call synchronous and wraps any network failure in an
                // AggregateException.
                var result = client.PostAsJsonAsync(requestURI, s.Serialize(request)).Result;
                if (result.IsSuccessStatusCode == true)
                {
                    // The reply is decoded in two matching steps: the body is read as a JSON
                    // string, and that string's content is parsed as a LicenseResponse.
                    string resultData = s.Deserialize<string>(result.Content.ReadAsStringAsync().Result);
                    response = s.Deserialize<LicenseResponse>(resultData);
                    return response;
                }
                else
                {
                    // Only IsSuccess and SuccessMessage are filled; every other member keeps its
                    // default.
                    response = new LicenseResponse();
                    response.IsSuccess = false;
                    response.SuccessMessage = result.ReasonPhrase;
                    return response;
                }
            }
        }
    }
}
