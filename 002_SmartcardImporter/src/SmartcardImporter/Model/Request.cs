using System.Collections.Generic;

namespace SmartcardImporter.Model
{
    /// <summary>
    /// Groups the request bodies sent to the card server.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Used for export configuration request with API.
        /// </summary>
        public class ExportConfigurationRequest
        {
            public string Password { get; set; }
            /// <summary>
            /// Filled from ConfigSettings.ApiKey, as UpdateExportedRequest.APIKey is.
            /// </summary>
            public string Key { get; set; }

            public ExportConfigurationRequest()
            {

            }

            public ExportConfigurationRequest(string password, string key)
            {
                Password = password;
                Key = key;
            }
        }

        /// <summary>
        /// Used to request card data for import using an APIRequest.
        /// </summary>
        public class CardExportDataRequest
        {
            public string Password { get; set; }
            public string Key { get; set; }
            /// <summary>
            /// Integer value of Enumeration.enumExportFormat, cast by the caller, so the enum
            /// values must match what the card server expects.
            /// </summary>
            public int ExportFormatID { get; set; }

            public CardExportDataRequest()
            {

            }

            public CardExportDataRequest(string password, string key, int exportFormatID)
            {
                Password = password;
                Key = key;
                ExportFormatID = exportFormatID;
            }
        }

        /// <summary>
        /// Used to update cards as exported.
        /// </summary>
        public class UpdateExportedRequest
        {
            public string Password { get; set; }
            public string APIKey { get; set; }
            public int ExportFormatID { get; set; }
            /// <summary>
            /// The CardID of every item returned by the matching fetch. These cards are marked as
            /// exported after the data is written or pushed.
            /// </summary>
            public IEnumerable<int> CardIDList { get; set; }

            public UpdateExportedRequest()
            {
            }

            public UpdateExportedRequest(string password, string apiKey, int exportFormatID, IEnumerable<int> cardIDList)
            {
                Password = password;
                APIKey = apiKey;
                ExportFormatID = exportFormatID;
                CardIDList = cardIDList;
            }
        }
    }
}
