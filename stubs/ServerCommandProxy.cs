// Stand-in for PaperCut's ServerCommandProxy client class, which no registry serves: the two
// members this program calls. SetUserProperty sends PaperCut's XML-RPC call
// api.setUserProperty(authToken, username, propertyName, propertyValue) to the server.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

public class ServerCommandProxy
{
    private readonly string _url;
    private readonly string _authToken;

    public ServerCommandProxy(string server, string port, string authToken)
    {
        _url = string.Format("http://{0}:{1}/rpc/api/xmlrpc", server, port);
        _authToken = authToken;
    }

    /// <summary>
    /// Throws with the server's fault string when the answer is an XML-RPC fault.
    /// </summary>
    public void SetUserProperty(string username, string propertyName, string propertyValue)
    {
        XElement call = new XElement("methodCall",
            new XElement("methodName", "api.setUserProperty"),
            new XElement("params", new[] { _authToken, username, propertyName, propertyValue }
                .Select(p => new XElement("param", new XElement("value", new XElement("string", p))))));
        using (HttpClient client = new HttpClient())
        {
            HttpResponseMessage response = client.PostAsync(_url, new StringContent(call.ToString(), Encoding.UTF8, "text/xml")).Result;
            response.EnsureSuccessStatusCode();
            XElement fault = XDocument.Parse(response.Content.ReadAsStringAsync().Result).Root.Element("fault");
            if (fault != null)
            {
                XElement faultString = fault.Descendants("member").First(m => (string)m.Element("name") == "faultString");
                throw new Exception(faultString.Element("value").Value);
            }
        }
    }
}
