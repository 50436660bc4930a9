/*
 * Carries the outcome of a license check as a set of independently settable values: a state, an
 * error text, an expiry date, and the client, reseller, sales and support contact details. No
 * member validates or derives another, so a caller fills only what fits the outcome, and any
 * string left unset reads as null.
 */
using System;

namespace EvmeFen.License.Model
{
    public class ValidateLicenseResult
    {
        /// <summary>
        /// Until assigned, this holds the zero value of enumlicenseState, whichever member that is.
        /// </summary>
        enumlicenseState licState;
        public enumlicenseState LicenseState
        {
            get { return licState; }
            set { licState = value; }
        }

        string errMsg;
        public string errorMessage
        {
            get { return errMsg; }
            set { errMsg = value; }
        }

        /// <summary>
        /// Left unset, this reads as DateTime.MinValue rather than null.
        /// </summary>
        DateTime expDate;
        public DateTime ExpiryDate
        {
            get { return expDate; }
            set { expDate = value; }
        }

        string clientName;
        public string ClientName
        {
            get { return clientName; }
            set { clientName = value; }
        }

        string resellerName;
        public string ResellerName
        {
            get { return resellerName; }
            set { resellerName = value; }
        }

        /// <summary>
        /// Each contact property below forwards to a private auto-property, so the public and
        /// private names read and write one stored value.
        /// </summary>
        private string _salesEmailAddress { get; set; }
        public string SalesEmailAddress
        {
            get { return _salesEmailAddress; }
            set { _salesEmailAddress = value; }
        }
        
        private string _supportEmailAddress { get; set; }
        public string SupportEmailAddress
        {
            get { return _supportEmailAddress; }
            set { _supportEmailAddress = value; }
        }

        private string _salesPhoneNumber { get; set; }
        public string SalesPhoneNumber
        {
            get { return _salesPhoneNumber; }
            set { _salesPhoneNumber = value; }
        }

        private string _supportPhoneNumber { get; set; }
        public string SupportPhoneNumber
        {
            get { return _supportPhoneNumber; }
            set { _supportPhoneNumber = value; }
        }

        private string _webAddress { get; set; }
        public string WebAddress
        {
            get { return _webAddress; }
            set { _webAddress = value; }
        }
    }
}
