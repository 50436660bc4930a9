/*
 * Asks a remote licence-validation endpoint about this machine and turns its text reply into a
 * ValidateLicenseResult. The machine is identified by the Windows operating system serial number,
 * read through WMI, and by its machine name. The reply is not parsed as JSON. It is split on
 * commas and stripped of quotes, backslashes and brackets, and each field is then read by its
 * position, taking the text after the last colon.
 */
using EvmeFen.License.Model;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace SmartcardImporter
{
    public static class License
    {
        public static ValidateLicenseResult GetLicenseDetails(string licenseKey)
        {
            string PRODUCTCODE = "YOUR_PRODUCT_CODE";
            string KEY = "YOUR_LICENCE_API_KEY";
            // Every character in this set is removed from each comma-separated piece before any
            // value is read.
            string[] s = {"\"", "\\", "{", "}", "[", "]"};

            ValidateLicenseResult valR = new ValidateLicenseResult();

            string address = "https://licences.example:4343/tcLicenceAPI/api/licences/validateLicenceLong/?key=" + KEY
                + "&productCode=" + PRODUCTCODE + "&deviceCode=" + GetWindowSerialFromManagement() + "&deviceName=" + Environment.MachineName;
            HttpClient client = new HttpClient();
            Task<string> getStringTask = client.GetStringAsync(address);
            // Result blocks the calling thread until the reply arrives, and a failed request
            // surfaces here as an AggregateException.
            string b = getStringTask.Result;

            //remove unwanted characters from the returned result
            string[] parts = b.Split(',');
            // Example: a piece "x":"y"} becomes x:y once every character in the set is removed.
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = parts[i].Replace("\"", string.Empty);
                foreach (string p in s)
                {
                    parts[i] = parts[i].Replace(p, string.Empty);
                }
            }

            //the license is valid by default
            valR.LicenseState = enumlicenseState.Fixed;
            // A reply with three pieces or fewer keeps the default state and leaves all other
            // properties unset. Longer replies are read at the fixed positions 3, 8 and 11 to 15.
            if (parts.Length > 3)
            {
                // The text after the last colon is taken, so the piece state:true yields true. A
                // piece with no colon is returned whole, because LastIndexOf gives -1 and the
                // start index becomes 0.
                string result = parts[3].Substring(parts[3].LastIndexOf(':') + 1);
                if (result == "true")
                {
                    valR.LicenseState = enumlicenseState.Expired;
                }
                // An empty value leaves its property unset. A non-empty one is converted by
                // Convert.ToDateTime using the current culture.
                result = parts[8].Substring(parts[8].LastIndexOf(':') + 1);
                if (result != "")
                {
                    valR.ExpiryDate = Convert.ToDateTime(result);
                }
                result = parts[11].Substring(parts[11].LastIndexOf(':') + 1);
                if (result != "")
                {
                    valR.ResellerName = result;
                }
                result = parts[12].Substring(parts[12].LastIndexOf(':') + 1);
                if (result != "")
                {
                    valR.SalesEmailAddress = result;
                }
                result = parts[13].Substring(parts[13].LastIndexOf(':') + 1);
                if (result != "")
                {
                    valR.SupportEmailAddress = result;
                }
                result = parts[14].Substring(parts[14].LastIndexOf(':') + 1);
                if (result != "")
                {
                    valR.SupportPhoneNumber = result;
                }
                result = parts[15].Substring(parts[15].LastIndexOf(':') + 1);
                if (result != "")
                {
                    valR.WebAddress = result;
                }
            }

            return valR;
        }

        /// <summary>
        /// "@" addresses the singleton Win32_OperatingSystem WMI instance; its SerialNumber becomes
        /// the deviceCode sent in the validation request.
        /// </summary>
        public static string GetWindowSerialFromManagement()
        {
            System.Management.ManagementObject mngmtobj = new System.Management.ManagementObject("Win32_OperatingSystem=@");
            String SerialNumber = (string)mngmtobj["SerialNumber"];
            return SerialNumber;
        }

    }
}
