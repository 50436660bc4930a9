/*
 * Pairs a request URI with the HTTP verb to send it with; the parameterless constructor leaves the
 * URI null and the verb at its default.
 */
using SmartcardImporter.API;

namespace SmartcardImporter.Model
{
    public class CallAPIData
    {
        public string URI { get; set; }

        public Enumeration.enumHttpVerb HttpVerb { get; set; }

        public CallAPIData()
        {

        }

        public CallAPIData(string uri, Enumeration.enumHttpVerb httpVerb)
        {
            URI = uri;
            HttpVerb = httpVerb;
        }
    }
}
