/*
 * Wraps a server's card-export endpoints in blocking HttpClient calls. The constructor stores the
 * base address and builds a table from each enumAPICall value to a relative path and HTTP verb.
 * Every public method looks up that entry, logs the path with a query string built from the
 * request's properties, sends the request and waits on .Result. The fetch methods read a JSON
 * array into one of the nested record classes and copy each record into a CardExportDataResponse.
 * The update methods send one call per card ID, and CallAPI is the general form that deserializes
 * the body into T; send failures and non-success statuses become plain Exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web;
using SmartcardImporter.Model;
using static SmartcardImporter.Model.Request;
using static SmartcardImporter.Model.Response;
using log4net;
using Newtonsoft.Json;

namespace SmartcardImporter.API
{
    public class CardsuiteAPI : IDisposable
    {
        public static readonly string URI_GETEXPORTCONFIGURATION = "api/cardexport/getexportconfiguration";
        public static readonly string URI_GETCARDEXPORTDATA = "api/cardexport/getcardexportdata";
        public static readonly string URI_UPDATEEXPORTED = "api/cardexport/updateexported";
        public static readonly string URI_UPDATEPAPERCUTEXPORTED = "api/cardexport/updatepapercutexported";
        public static readonly string URI_GETPAPERCUTEXPORTDATA = "api/cardexport/getpapercutexportdata";
        public static readonly string URI_GETMSACUSTOM1EXPORTDATA = "api/cardexport/getmsacustom1exportdata";
        /// <summary>
        /// Callers never use these strings directly; CreateURIDictionary pairs each one with an
        /// enum key and a verb, so editing a constant changes only the path sent for that key.
        /// </summary>
        public static readonly string URI_UPDATEMSACUSTOM1EXPORTED = "api/cardexport/updateELRONEXCustom1exported";
        public static readonly string URI_GETMSACUSTOM2EXPORTDATA = "api/cardexport/getmsacustom2exportdata";
        public static readonly string URI_UPDATEMSACUSTOM2EXPORTED = "api/cardexport/updateELRONEXCustom2exported";
        public static readonly string URI_GETCUSTOM1EXPORTDATA = "api/cardexport/getcustom1exportdata";
        public static readonly string URI_UPDATECUSTOM1EXPORTED = "api/cardexport/updateCustom1exported";
        /// <summary>
        /// Must be an absolute URI string: every call passes it to new Uri, which throws
        /// UriFormatException for a relative or malformed value before anything is sent.
        /// </summary>
        private string ServerAddress { get; set; }
        /// <summary>
        /// Filled once by the constructor and only read afterwards, through GetAPICallData.
        /// </summary>
        private Dictionary<enumAPICall, CallAPIData> uriDictionary { get; set; }

        /// <summary>
        /// No request is made and the address is not checked here; an unusable address only fails
        /// on the first call.
        /// </summary>
        public CardsuiteAPI(string serverAddress)
        {
            ServerAddress = serverAddress;
            CreateURIDictionary();
        }

        public T CallUpdateDataAPI<T>(enumAPICall apiCall, object request)
        {
            // Sends one request per card ID, with the key and ID in the query string and no body,
            // so a list of 3 IDs makes 3 calls. Any connection failure or non-success status throws
            // and stops the loop, and IDs after it are not sent. The return value is always
            // default(T).
            UpdateExportedRequest rqst = (UpdateExportedRequest)request;
            // Each call creates and disposes its own client, so no headers or connection state
            // carry over from one call to the next.
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                // data is null when apiCall has no table entry, and reading data.URI in the log
                // line below then throws NullReferenceException.
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                // Logged once for the whole batch rather than per ID, with any property whose name
                // contains Key shown as ***.
                log.Info(data.URI + CreateAsQueryString(request, true));
                string str = "";
                // A null CardIDList throws NullReferenceException here; an empty list sends
                // nothing.
                foreach (int id in rqst.CardIDList)
                {
                    // For key k and ID 7 this gives ?Key=k&cardID=7, which is appended to the
                    // mapped path.
                    str = "?Key=" + rqst.APIKey + "&cardID=" + id;
                    HttpContent c = new StringContent(str, Encoding.UTF8, "application/json");
                    try
                    {
                        // The verb comes from the table: UPDATEEXPORTED is PUT and
                        // UPDATEEXPORTEDPAPERCUT is POST, and both send a null body. The GET
                        // branch sends the whole request as a query string instead of the per-ID
                        // string.
                        switch (data.HttpVerb)
                        {
                            case Enumeration.enumHttpVerb.GET:
                                response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                                break;
                            case Enumeration.enumHttpVerb.PUT:
                                response = client.PutAsync(data.URI + str, null).Result;
                                break;
                            case Enumeration.enumHttpVerb.POST:
                                response = client.PostAsync(data.URI + str, null).Result;
                                break;
                        }
                    }
                    catch
                    {
                        throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                    }
                    // ReasonPhrase is the status-line text; the response body is never read on
                    // this path, and calls already made for earlier IDs are not undone.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Card {0} could not be marked as exported. Reason: {1}", id, response.ReasonPhrase));
                    }
                }

                return default(T);
            }
        }

        /// <summary>
        /// Fetches export records; PUT sends the whole request as a JSON body, while GET sends its
        /// properties as a query string.
        /// </summary>
        public CardExportDataResponse CallPaperCutAPI(enumAPICall apiCall, object request)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));

                try
                {
                    switch (data.HttpVerb)
                    {
                        case Enumeration.enumHttpVerb.GET:
                            response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                            break;
                        case Enumeration.enumHttpVerb.PUT:
                            response = client.PutAsync(data.URI, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).Result;
                            break;
                    }

                }
                catch
                {
                    throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                }

                // A success body must be a JSON array of objects with CardID, Key and CardNumber;
                // Json.NET matches those names without regard to case.
                if (response.IsSuccessStatusCode)
                {
                    string str = response.Content.ReadAsStringAsync().Result;

                    // An empty array gives an empty result; a body of JSON null gives a null list,
                    // and the foreach below then throws NullReferenceException.
                    List<RootObject> objectList = JsonConvert.DeserializeObject<List<RootObject>>(str);

                    CardExportDataResponse exportData = new CardExportDataResponse();
                    // Ensures a list exists whatever the response type's constructor does, so an
                    // empty array yields an empty list, not null.
                    if (exportData.ExportDataItem == null)
                    {
                        exportData.ExportDataItem = new List<CardExportDataItem>();
                    }
                    foreach (var rootob in objectList)
                    {
                        // CardID arrives as a string and is parsed: "42" becomes 42, a non-numeric
                        // value throws FormatException and one beyond the int range throws
                        // OverflowException, so no partial result is returned.
                        exportData.ExportDataItem.Add(new CardExportDataItem() { CardID = int.Parse(rootob.CardID), CardNumber = rootob.CardNumber, Key = rootob.Key });
                    }
                    return exportData;
                }

                else
                {
                    // The error body is expected as JSON with a Message field; an empty body
                    // deserializes to null and cs.Message then throws NullReferenceException, and
                    // a non-JSON body throws a Json.NET parse exception.
                    CallAPIErrorMessage cs = JsonConvert.DeserializeObject<CallAPIErrorMessage>(response.Content.ReadAsStringAsync().Result);

                    throw new Exception(cs.Message);
                }
            }
        }

        // ELRONEX API Custom1 Import and Update
        public CardExportDataResponse CallELRONEXCustom1API(enumAPICall apiCall, object request)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));

                try
                {
                    switch (data.HttpVerb)
                    {
                        case Enumeration.enumHttpVerb.GET:
                            response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                            break;
                    }

                }
                catch
                {
                    throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                }

                if (response.IsSuccessStatusCode)
                {
                    string str = response.Content.ReadAsStringAsync().Result;

                    List<ELRONEXCustom1Object> objectList = JsonConvert.DeserializeObject<List<ELRONEXCustom1Object>>(str);

                    CardExportDataResponse exportData = new CardExportDataResponse();
                    if (exportData.ExportDataItem == null)
                    {
                        exportData.ExportDataItem = new List<CardExportDataItem>();
                    }
                    foreach (var rootob in objectList)
                    {
                        // Fields are renamed on copy: Custom1 goes into Key and ESN into
                        // CardNumber, so callers read them under the same names as the other
                        // fetches.
                        exportData.ExportDataItem.Add(new CardExportDataItem() { CardID = int.Parse(rootob.CardID), Key = rootob.Custom1, CardNumber = rootob.ESN });
                    }
                    return exportData;
                }

                else
                {
                    CallAPIErrorMessage cs = JsonConvert.DeserializeObject<CallAPIErrorMessage>(response.Content.ReadAsStringAsync().Result);

                    throw new Exception(cs.Message);
                }
            }
        }

        /// <summary>
        /// Same per-ID loop as CallUpdateDataAPI; the table maps UPDATEMSACUSTOM1EXPORTED to POST,
        /// so each ID goes out as a bodiless POST to the updateELRONEXCustom1exported path.
        /// </summary>
        public T CallUpdateELRONEXCustom1DataAPI<T>(enumAPICall apiCall, object request)
        {
            UpdateExportedRequest rqst = (UpdateExportedRequest)request;
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));
                string str = "";
                foreach (int id in rqst.CardIDList)
                {
                    str = "?Key=" + rqst.APIKey + "&cardID=" + id;

                    HttpContent c = new StringContent(str, Encoding.UTF8, "application/json");
                    
                    try
                    {
                        switch (data.HttpVerb)
                        {
                            case Enumeration.enumHttpVerb.GET:
                                response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                                break;
                            case Enumeration.enumHttpVerb.PUT:
                                response = client.PutAsync(data.URI + str, null).Result;
                                break;
                            case Enumeration.enumHttpVerb.POST:
                                response = client.PostAsync(data.URI + str, null).Result;
                                break;

                        }
                    }
                    catch
                    {
                        throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                    }
                    // A failure on one ID throws at once and later IDs are not sent; a full pass
                    // returns default(T).
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Card {0} could not be marked as exported. Reason: {1}", id, response.ReasonPhrase));
                    }
                }

                return default(T);
            }
        }


        // ELRONEX API Custom2 Import and Update
        public CardExportDataResponse CallELRONEXCustom2API(enumAPICall apiCall, object request)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));

                try
                {
                    switch (data.HttpVerb)
                    {
                        case Enumeration.enumHttpVerb.GET:
                            // As in the other fetches, only GET is handled, so the key passed must
                            // map to GET.
                            response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                            break;
                    }
                }
                catch
                {
                    throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                }
               
                if (response.IsSuccessStatusCode)
                {
                    string str = response.Content.ReadAsStringAsync().Result;

                    List<ELRONEXCustom2Object> objectList = JsonConvert.DeserializeObject<List<ELRONEXCustom2Object>>(str);

                    CardExportDataResponse exportData = new CardExportDataResponse();
                    if (exportData.ExportDataItem == null)
                    {
                        exportData.ExportDataItem = new List<CardExportDataItem>();
                    }
                    foreach (var rootob in objectList)
                    {
                        // Custom2 becomes Key and ESN becomes CardNumber; CardID is parsed to int
                        // with the same exceptions as the other fetches.
                        exportData.ExportDataItem.Add(new CardExportDataItem() { CardID = int.Parse(rootob.CardID), Key = rootob.Custom2, CardNumber = rootob.ESN });
                    }
                    return exportData;
                }

                else
                {
                    CallAPIErrorMessage cs = JsonConvert.DeserializeObject<CallAPIErrorMessage>(response.Content.ReadAsStringAsync().Result);

                    throw new Exception(cs.Message);
                }
            }
        }

        /// <summary>
        /// Same per-ID loop again; UPDATEMSACUSTOM2EXPORTED is mapped to POST, so no body is sent.
        /// </summary>
        public T CallUpdateELRONEXCustom2DataAPI<T>(enumAPICall apiCall, object request)
        {
            UpdateExportedRequest rqst = (UpdateExportedRequest)request;
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));
                string str = "";
                foreach (int id in rqst.CardIDList)
                {
                    str = "?Key=" + rqst.APIKey + "&cardID=" + id;
                    StringContent c = new StringContent(str, Encoding.UTF8, "application/json");
                    try
                    {
                        switch (data.HttpVerb)
                        {
                            case Enumeration.enumHttpVerb.GET:
                                response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                                break;
                            case Enumeration.enumHttpVerb.PUT:
                                response = client.PutAsync(data.URI + str, null).Result;
                                break;
                            case Enumeration.enumHttpVerb.POST:
                                response = client.PostAsync(data.URI + str, null).Result;
                                break;

                        }
                    }
                    catch
                    {
                        throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Card {0} could not be marked as exported. Reason: {1}", id, response.ReasonPhrase));
                    }
                }

                return default(T);
            }
        }

        /// <summary>
        /// Reads the same record shape as the ELRONEX Custom1 fetch, Custom1 and ESN, but from the
        /// endpoint mapped to apiCall.
        /// </summary>
        public CardExportDataResponse CallCustom1API(enumAPICall apiCall, object request)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));

                try
                {
                    switch (data.HttpVerb)
                    {
                        case Enumeration.enumHttpVerb.GET:
                            // Only GET is handled; GETCUSTOM1EXPORTDATA is mapped to GET.
                            response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                            break;
                    }
                }
                catch
                {
                    throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                }

                if (response.IsSuccessStatusCode)
                {
                    string str = response.Content.ReadAsStringAsync().Result;

                    // Reuses ELRONEXCustom1Object, so the server's records must carry CardID,
                    // Custom1 and ESN; other fields are ignored.
                    List<ELRONEXCustom1Object> objectList = JsonConvert.DeserializeObject<List<ELRONEXCustom1Object>>(str);

                    CardExportDataResponse exportData = new CardExportDataResponse();
                    if (exportData.ExportDataItem == null)
                    {
                        exportData.ExportDataItem = new List<CardExportDataItem>();
                    }
                    foreach (var rootob in objectList)
                    {
                        exportData.ExportDataItem.Add(new CardExportDataItem() { CardID = int.Parse(rootob.CardID), Key = rootob.Custom1, CardNumber = rootob.ESN });
                    }
                    return exportData;
                }

                else
                {
                    CallAPIErrorMessage cs = JsonConvert.DeserializeObject<CallAPIErrorMessage>(response.Content.ReadAsStringAsync().Result);

                    throw new Exception(cs.Message);
                }
            }
        }

        /// <summary>
        /// Per-ID loop like the other updates; UPDATECUSTOM1EXPORTED is mapped to POST, so each ID
        /// is a bodiless POST with the key and ID in its query string.
        /// </summary>
        public T CallUpdateCustom1DataAPI<T>(enumAPICall apiCall, object request)
        {
            UpdateExportedRequest rqst = (UpdateExportedRequest)request;
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);

                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));
                string str = "";
                foreach (int id in rqst.CardIDList)
                {
                    str = "?Key=" + rqst.APIKey + "&cardID=" + id;

                    HttpContent c = new StringContent(str, Encoding.UTF8, "application/json");
                    try
                    {
                        switch (data.HttpVerb)
                        {
                            case Enumeration.enumHttpVerb.GET:
                                response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                                break;
                            case Enumeration.enumHttpVerb.PUT:
                                response = client.PutAsync(data.URI + str, null).Result;
                                break;
                            case Enumeration.enumHttpVerb.POST:
                                response = client.PostAsync(data.URI + str, null).Result;
                                break;

                        }
                    }
                    catch
                    {
                        throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                    }
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(string.Format("Card {0} could not be marked as exported. Reason: {1}", id, response.ReasonPhrase));
                    }
                }

                return default(T);
            }
        }

        /// <summary>
        /// General call: GET and DELETE put the request's properties in the query string, POST and
        /// PUT send the request as a JSON body, and a success body is trimmed and deserialized into
        /// T.
        /// </summary>
        public T CallAPI<T>(enumAPICall apiCall, object request)
        {
            using (HttpClient client = new HttpClient())
            {
                client.BaseAddress = new Uri(ServerAddress);

                CallAPIData data = new CallAPIData();
                data = GetAPICallData(apiCall);
                
                HttpResponseMessage response = null;
                ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                log.Info(data.URI + CreateAsQueryString(request, true));

                try
                {
                    switch (data.HttpVerb)
                    {
                        case Enumeration.enumHttpVerb.GET:
                            // A null request yields an empty query string, so the bare path is
                            // requested.
                            response = client.GetAsync(data.URI + CreateAsQueryString(request)).Result;
                            break;
                        case Enumeration.enumHttpVerb.POST:
                            // Json.NET serializes the request's public members by name, so the
                            // server sees the same names that CreateAsQueryString uses.
                            response = client.PostAsync(data.URI, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).Result;
                            break;
                        case Enumeration.enumHttpVerb.PUT:
                            response = client.PutAsync(data.URI, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).Result;
                            break;
                        case Enumeration.enumHttpVerb.DELETE:
                            response = client.DeleteAsync(data.URI + CreateAsQueryString(request)).Result;
                            break;
                    }
                }
                catch
                {
                    throw new Exception("There is an error connecting to the server. Please check internet settings and try again");
                }
                

                if (response.IsSuccessStatusCode)
                {
                    string str = response.Content.ReadAsStringAsync().Result;
                    // Drops the first and last characters before parsing: a 12-character body
                    // keeps characters 1 to 10. A body shorter than 2 characters makes Substring
                    // throw ArgumentOutOfRangeException, and one of exactly 2 leaves an empty
                    // string.
                    str = str.Substring(1, str.Length - 2);
                    return JsonConvert.DeserializeObject<T>(str);
                }

                else
                {
                    // Same error handling as the fetch methods: the body's Message becomes the
                    // exception text.
                    CallAPIErrorMessage cs = JsonConvert.DeserializeObject<CallAPIErrorMessage>(response.Content.ReadAsStringAsync().Result);

                    throw new Exception(cs.Message);
                }
            }
        }

        /// <summary>
        /// Builds name=value pairs from each public property of pv through reflection, in the order
        /// reflection returns them, and prefixes ?. A null pv gives an empty string with no ?.
        /// </summary>
        private string CreateAsQueryString(Object pv, bool hideKeys = false)
        {
            int i = 0;
            StringBuilder sb = new StringBuilder();
            if (pv == null)
            {
                return String.Empty;
            }
            foreach (System.Reflection.PropertyInfo p in pv.GetType().GetProperties())
            {
                // The separator is added before every property after the first, even when a value
                // is null: properties A=1, B=null, C=2 give ?A=1&&C=2.
                if (i != 0)
                {
                    sb.Append("&");
                }
                Object propertyValue = p.GetValue(pv, null);
                // A property whose value is null adds neither its name nor a value.
                if (propertyValue != null)
                {
                    sb.Append(p.Name);
                    sb.Append("=");
                    // Any name containing key in any case, such as APIKey, is masked. Only the log
                    // calls pass hideKeys, so the string that is sent keeps the real value.
                    if (hideKeys && p.Name.IndexOf("Key", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        sb.Append("***");
                    }
                    else
                    {
                        // UrlEncode turns a space into + and & into %26, so a value holding &
                        // stays one parameter.
                        sb.Append(HttpUtility.UrlEncode(propertyValue.ToString()));
                    }
                }
                i++;
            }
            string queryString = sb.ToString();
            // An object with no properties gives just ?.
            return "?" + queryString;
        }

        /// <summary>
        /// Returns null rather than throwing for a value missing from the table; each caller then
        /// fails on data.URI.
        /// </summary>
        private CallAPIData GetAPICallData(enumAPICall apicall)
        {
            CallAPIData data;
            bool success = uriDictionary.TryGetValue(apicall, out data);
            if (success)
            {
                return data;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// All eleven enumAPICall values are added. Add throws ArgumentException on a repeated key,
        /// so listing a value twice makes the constructor fail.
        /// </summary>
        private void CreateURIDictionary()
        {
            uriDictionary = new Dictionary<enumAPICall, CallAPIData>();
            uriDictionary.Add(enumAPICall.GETEXPORTCONFIGURATION, new CallAPIData(URI_GETEXPORTCONFIGURATION, Enumeration.enumHttpVerb.GET));
            uriDictionary.Add(enumAPICall.GETCARDEXPORTDATA, new CallAPIData(URI_GETCARDEXPORTDATA, Enumeration.enumHttpVerb.GET));
            uriDictionary.Add(enumAPICall.UPDATEEXPORTED, new CallAPIData(URI_UPDATEEXPORTED, Enumeration.enumHttpVerb.PUT));
            uriDictionary.Add(enumAPICall.UPDATEEXPORTEDPAPERCUT, new CallAPIData(URI_UPDATEPAPERCUTEXPORTED, Enumeration.enumHttpVerb.POST));
            uriDictionary.Add(enumAPICall.GETPAPERCUTEXPORTDATA, new CallAPIData(URI_GETPAPERCUTEXPORTDATA, Enumeration.enumHttpVerb.GET));
            uriDictionary.Add(enumAPICall.GETMSACUSTOM1EXPORTDATA, new CallAPIData(URI_GETMSACUSTOM1EXPORTDATA, Enumeration.enumHttpVerb.GET));
            uriDictionary.Add(enumAPICall.UPDATEMSACUSTOM1EXPORTED, new CallAPIData(URI_UPDATEMSACUSTOM1EXPORTED, Enumeration.enumHttpVerb.POST));
            uriDictionary.Add(enumAPICall.GETMSACUSTOM2EXPORTDATA, new CallAPIData(URI_GETMSACUSTOM2EXPORTDATA, Enumeration.enumHttpVerb.GET));
            uriDictionary.Add(enumAPICall.UPDATEMSACUSTOM2EXPORTED, new CallAPIData(URI_UPDATEMSACUSTOM2EXPORTED, Enumeration.enumHttpVerb.POST));
            uriDictionary.Add(enumAPICall.GETCUSTOM1EXPORTDATA, new CallAPIData(URI_GETCUSTOM1EXPORTDATA, Enumeration.enumHttpVerb.GET));
            uriDictionary.Add(enumAPICall.UPDATECUSTOM1EXPORTED, new CallAPIData(URI_UPDATECUSTOM1EXPORTED, Enumeration.enumHttpVerb.POST));
        }

        /// <summary>
        /// Each value needs an entry in CreateURIDictionary, or the call methods get null from
        /// GetAPICallData.
        /// </summary>
        public enum enumAPICall
        {
            GETEXPORTCONFIGURATION,
            GETCARDEXPORTDATA,
            UPDATEEXPORTED,
            UPDATEEXPORTEDPAPERCUT,
            GETPAPERCUTEXPORTDATA,
            GETMSACUSTOM1EXPORTDATA,
            UPDATEMSACUSTOM1EXPORTED,
            GETMSACUSTOM2EXPORTDATA,
            UPDATEMSACUSTOM2EXPORTED,
            GETCUSTOM1EXPORTDATA,
            UPDATECUSTOM1EXPORTED
        }

        /// <summary>
        /// Record read by CallPaperCutAPI; CardID stays a string here and is parsed to int when
        /// copied.
        /// </summary>
        public class RootObject
        {
            public string CardID { get; set; }
            public string Key { get; set; }
            public string CardNumber { get; set; }
        }

        // ELRONEX API Custom1 Import and Update
        public class ELRONEXCustom1Object
        {
            /// <summary>
            /// Read by CallELRONEXCustom1API and CallCustom1API; Custom1 and ESN become Key and
            /// CardNumber on copy.
            /// </summary>
            public string CardID { get; set; }
            public string Custom1 { get; set; }
            public string ESN { get; set; }
        }

        // ELRONEX API Custom2 Import and Update
        public class ELRONEXCustom2Object
        {
            /// <summary>
            /// Read by CallELRONEXCustom2API; Custom2 and ESN become Key and CardNumber on copy.
            /// </summary>
            public string CardID { get; set; }
            public string Custom2 { get; set; }
            public string ESN { get; set; }
        }

        /// <summary>
        /// Only Message is read from error bodies; Json.NET ignores any other fields.
        /// </summary>
        private class CallAPIErrorMessage
        {
            public string Message { get; set; }
        }
        /// <summary>
        /// Nothing to release: each call creates and disposes its own HttpClient, so a using block
        /// around this class frees nothing more.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
