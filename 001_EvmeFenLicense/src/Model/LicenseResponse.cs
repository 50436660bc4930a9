using System;

namespace EvmeFen.License.Model
{
    /// <summary>
    /// Marked Serializable, so formatters that honour this attribute write the private fields by
    /// name. Renaming a backing field here changes the stored form, and data written earlier would
    /// no longer map onto it.
    /// </summary>
    [Serializable]
    public class LicenseResponse : ResponseBase
    {
        /// <summary>
        /// Unique ID of the License Record
        /// </summary>
        private int _licenseKeyID;
        /// <summary>
        /// Unique ID of the License Record
        /// </summary>
        public int LicenseKeyID
        {
            // The getters and setters only pass values through. Nothing checks or normalises what
            // the server returns, so callers must cope with any value the response holds.
            get
            {
                // Defaults to 0 when the response omits it. Zero is indistinguishable from a real
                // record ID of 0.
                return this._licenseKeyID;
            }
            set
            {
                this._licenseKeyID = value;
            }
        }
        /// <summary>
        /// User Assigned License Key Value
        /// </summary>
        private string _licenseKey;
        /// <summary>
        /// User Assigned License Key Value
        /// </summary>
        public string LicenseKey
        {
            get
            {
                // Stays null when the response leaves it out, because a string field has no other
                // default.
                return this._licenseKey;
            }
            set
            {
                this._licenseKey = value;
            }
        }
        /// <summary>
        /// Enabled Indicator
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Enabled Indicator
        /// </summary>
        public bool Enabled
        {
            get
            {
                // A bool cannot be null. A response without this value reads as false, the same as
                // an explicit false.
                return this._enabled;
            }
            set
            {
                this._enabled = value;
            }
        }
        /// <summary>
        /// Client ID associated with the license
        /// </summary>
        private int _clientID;
        /// <summary>
        /// Client ID associated with the license
        /// </summary>
        public int ClientID
        {
            get
            {
                // Like the other int IDs in this class, an absent value reads as 0 rather than
                // null.
                return this._clientID;
            }
            set
            {
                this._clientID = value;
            }
        }
        /// <summary>
        /// Client Name associated with the license
        /// </summary>
        private string _clientName;
        /// <summary>
        /// Client Name associated with the license
        /// </summary>
        public string ClientName
        {
            get
            {
                return this._clientName;
            }
            set
            {
                this._clientName = value;
            }
        }
        /// <summary>
        /// Reseller ID associated with the license
        /// </summary>
        private int _resellerID;
        /// <summary>
        /// Reseller ID associated with the license
        /// </summary>
        public int ResellerID
        {
            get
            {
                return this._resellerID;
            }
            set
            {
                this._resellerID = value;
            }
        }
        /// <summary>
        /// Date the license was created
        /// </summary>
        private DateTime _dateCreated;
        /// <summary>
        /// Date the license was created
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                // DateTime is a value type, so an unset date reads as DateTime.MinValue, not null.
                // Compare against MinValue to detect a missing date.
                return this._dateCreated;
            }
            set
            {
                this._dateCreated = value;
            }
        }
        /// <summary>
        /// Activation ID associated with the license
        /// </summary>
        private int _activationID;
        /// <summary>
        /// Activation ID associated with the license
        /// </summary>
        public int ActivationID
        {
            get
            {
                return this._activationID;
            }
            set
            {
                this._activationID = value;
            }
        }
        /// <summary>
        /// Product ID associated with the license
        /// </summary>
        private int _productID;
        /// <summary>
        /// Product ID associated with the license
        /// </summary>
        public int ProductID
        {
            get
            {
                return this._productID;
            }
            set
            {
                this._productID = value;
            }
        }
        /// <summary>
        /// License Type ID associated with the license
        /// </summary>
        private int _licenseTypeID;
        /// <summary>
        /// License Type ID associated with the license
        /// </summary>
        public int LicenseTypeID
        {
            get
            {
                return this._licenseTypeID;
            }
            set
            {
                this._licenseTypeID = value;
            }
        }
        /// <summary>
        /// License Expiry Date
        /// </summary>
        private DateTime _expiryDate;
        /// <summary>
        /// License Expiry Date
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                // When the server sends no expiry, this holds DateTime.MinValue. Any check that
                // compares it with the current time will then treat the licence as long expired.
                return this._expiryDate;
            }
            set
            {
                this._expiryDate = value;
            }
        }
        /// <summary>
        /// License Deactivation Date
        /// </summary>
        private DateTime _deactivatedDate;
        /// <summary>
        /// License Deactivation Date
        /// </summary>
        public DateTime DeactivatedDate
        {
            get
            {
                // Unset means DateTime.MinValue. No separate flag records whether a deactivation
                // happened, so MinValue is the only sign that none was given.
                return this._deactivatedDate;
            }
            set
            {
                this._deactivatedDate = value;
            }
        }
        /// <summary>
        /// Reseller Name
        /// </summary>
        private string _resellerName;
        /// <summary>
        /// Reseller Name
        /// </summary>
        public string ResellerName
        {
            get
            {
                return this._resellerName;
            }
            set
            {
                this._resellerName = value;
            }
        }
        /// <summary>
        /// Support Email Address
        /// </summary>
        private string _supportContactEmail;
        /// <summary>
        /// Support Email Address
        /// </summary>
        public string SupportContactEmail
        {
            get
            {
                // The contact strings pass through as received and may be null. Display code
                // should not assume they hold text.
                return this._supportContactEmail;
            }
            set
            {
                this._supportContactEmail = value;
            }
        }
        /// <summary>
        /// Support Phone Number
        /// </summary>
        private string _supportContactPhone;
        /// <summary>
        /// Support Phone Number
        /// </summary>
        public string SupportContactPhone
        {
            get
            {
                return this._supportContactPhone;
            }
            set
            {
                this._supportContactPhone = value;
            }
        }
        /// <summary>
        /// Sales Email Address
        /// </summary>
        private string _salesContactEmail;
        /// <summary>
        /// Sales Email Address
        /// </summary>
        public string SalesContactEmail
        {
            get
            {
                return this._salesContactEmail;
            }
            set
            {
                this._salesContactEmail = value;
            }
        }
        /// <summary>
        /// Sales Phone Number
        /// </summary>
        private string _salesContactPhone;
        /// <summary>
        /// Sales Phone Number
        /// </summary>
        public string SalesContactPhone
        {
            get
            {
                return this._salesContactPhone;
            }
            set
            {
                this._salesContactPhone = value;
            }
        }
        /// <summary>
        /// Web Address of the Reseller
        /// </summary>
        private string _webAddress;
        /// <summary>
        /// Web Address of the Reseller
        /// </summary>
        public string WebAddress
        {
            get
            {
                // Held as a plain string with no parsing, so a malformed address is kept as is.
                return this._webAddress;
            }
            set
            {
                this._webAddress = value;
            }
        }
    }
}
