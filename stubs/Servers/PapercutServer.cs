// Stand-in for a PaperCut server's XML-RPC API, which can't be had here: answers
// api.setUserProperty(authToken, username, propertyName, propertyValue) at /rpc/api/xmlrpc and
// records each property it is given. A wrong auth token gets an XML-RPC fault.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Xml.Linq;

namespace Stubs
{
    public class PapercutServer : StubHttpServer
    {
        private readonly string _authToken;

        /// <summary>
        /// Each property set, keyed "username/propertyName".
        /// </summary>
        public Dictionary<string, string> UserProperties { get; private set; }

        public PapercutServer(int port, string authToken)
            : base(port)
        {
            _authToken = authToken;
            UserProperties = new Dictionary<string, string>();
            Start();
        }

        protected override void Handle(HttpListenerContext context)
        {
            if (!context.Request.Url.AbsolutePath.Equals("/rpc/api/xmlrpc", StringComparison.OrdinalIgnoreCase))
            {
                Respond(context, HttpStatusCode.NotFound, "Not found", "text/plain");
                return;
            }
            XElement call = XDocument.Load(context.Request.InputStream).Root;
            string method = (string)call.Element("methodName");
            List<string> args = call.Element("params").Elements("param").Select(p => (string)p.Element("value")).ToList();

            if (method != "api.setUserProperty" || args.Count != 4)
                Fault(context, "Unknown method " + method + " with " + args.Count + " parameters.");
            else if (args[0] != _authToken)
                Fault(context, "Authentication failed: the auth token is not valid.");
            else
            {
                // This stub stores any user name and property name it is given, whereas a real
                // PaperCut server answers a fault for a user it does not have.
                UserProperties[args[1] + "/" + args[2]] = args[3];
                Console.WriteLine("Set {0} of user {1} to {2}", args[2], args[1], args[3]);
                Respond(context, HttpStatusCode.OK,
                    "<?xml version=\"1.0\"?><methodResponse><params><param><value><boolean>1</boolean></value></param></params></methodResponse>", "text/xml");
            }
        }

        private static void Fault(HttpListenerContext context, string message)
        {
            Respond(context, HttpStatusCode.OK,
                "<?xml version=\"1.0\"?><methodResponse><fault><value><struct>" +
                "<member><name>faultCode</name><value><int>1</int></value></member>" +
                "<member><name>faultString</name><value><string>" + SecurityElement.Escape(message) + "</string></value></member>" +
                "</struct></value></fault></methodResponse>", "text/xml");
        }
    }
}
