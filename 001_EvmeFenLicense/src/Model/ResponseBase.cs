/*
 * Holds the outcome fields of a server call: HTTP status, request id, success flag and message,
 * and exception details. Every property passes straight through to its private backing field
 * without checks. A new instance therefore reports IsSuccess false, StatusCode 0 and null for
 * every string until assigned.
 */
using System.Net;

namespace EvmeFen.License.Model
{
    public class ResponseBase
    {
        /// <summary>
        /// Backing fields start at their type defaults; nothing in this class sets them.
        /// </summary>
        private HttpStatusCode _StatusCode;
        private string _RequestID;
        private bool _IsSuccess;
        private string _SuccessMessage;
        private bool _SuccessStatusCode;
        private bool _IsException;
        private string _ExceptionMessage;
        private string _ReasonPhrase;

        public HttpStatusCode StatusCode
        {
            get { return _StatusCode; }
            set { _StatusCode = value; }
        }

        public string RequestID
        {
            get { return _RequestID; }
            set { _RequestID = value; }
        }

        public bool IsSuccess
        {
            get { return _IsSuccess; }
            set { _IsSuccess = value; }
        }

        public string SuccessMessage
        {
            get { return _SuccessMessage; }
            set { _SuccessMessage = value; }
        }

        public bool SuccessStatusCode
        {
            get { return _SuccessStatusCode; }
            set { _SuccessStatusCode = value; }
        }

        public bool IsException
        {
            get { return _IsException; }
            set { _IsException = value; }
        }

        public string ExceptionMessage
        {
            get { return _ExceptionMessage; }
            set { _ExceptionMessage = value; }
        }

        public string ReasonPhrase
        {
            get { return _ReasonPhrase; }
            set { _ReasonPhrase = value; }
        }





    }
}
