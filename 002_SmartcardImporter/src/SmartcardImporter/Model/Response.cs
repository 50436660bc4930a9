/*
 * Holds the shapes of API replies as nested types: a shared success and error base, the per-format
 * enable flags, and the card export list. Export.ProcessExport takes each item's CardID for the
 * update-exported call, and writes or pushes the item's Key and CardNumber.
 */
using System.Collections.Generic;

namespace SmartcardImporter.Model
{
    public class Response
    {
        public class ResponseBase
        {
            public bool IsSuccess { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Used to capture the card configuration for eac export type from the server.
        /// </summary>
        public class ExportConfigurationResponse : ResponseBase
        {
            public bool PapercutEnabled { get; set; }
            public bool ELRONEXExternalIDEnabled { get; set; }
            public bool ELRONEXCustom1Enabled { get; set; }
            public bool ELRONEXCustom2Enabled { get; set; }

            public ExportConfigurationResponse()
            {
            }

            public ExportConfigurationResponse(bool papercutEnabled, bool elronexExternalIDEnabled, bool elronexCustom1Enabled,bool elronexCustom2Enabled)
            {
                PapercutEnabled = papercutEnabled;
                ELRONEXExternalIDEnabled = elronexExternalIDEnabled;
                ELRONEXCustom1Enabled = elronexCustom1Enabled;
                ELRONEXCustom2Enabled = elronexCustom2Enabled;
            }
        }

        /// <summary>
        /// Used to capture import data from the response.
        /// </summary>
        public class CardExportDataResponse : ResponseBase
        {
            /// <summary>
            /// Export.ProcessExport enumerates this list directly after the fetch, so a returned
            /// response must carry a list, though it may be empty.
            /// </summary>
            public List<CardExportDataItem> ExportDataItem { get; set; }

            public CardExportDataResponse()
            {
            }

            public CardExportDataResponse(List<CardExportDataItem> exportDataItem)
            {
                ExportDataItem = exportDataItem;
            }
        }

        /// <summary>
        /// Used to capture single card import data for each user.
        /// </summary>
        public class CardExportDataItem
        {
            /// <summary>
            /// Sent back to the server in UpdateExportedRequest to mark this card as exported.
            /// </summary>
            public int CardID { get; set; }
            /// <summary>
            /// In the PaperCut API path this is the user passed to SetUserProperty; items whose Key
            /// or CardNumber is empty are skipped there.
            /// </summary>
            public string Key { get; set; }
            /// <summary>
            /// Set as the user's card-number property in the PaperCut API path.
            /// </summary>
            public string CardNumber { get; set; }

            public CardExportDataItem()
            {
            }

            public CardExportDataItem(int cardID, string key, string cardNumber)
            {
                CardID = cardID;
                Key = key;
                CardNumber = cardNumber;
                
            }
        }
    }
}
