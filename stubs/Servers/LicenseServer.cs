// Stand-in for the licence server that EvmeFen.License's LicenseController asks, which can't be
// had here. It always refuses: every request gets the server's refusal in the form the client
// decodes, a JSON string that wraps {"IsSuccess":false,"SuccessMessage":"..."}.
using System.Net;
using Newtonsoft.Json;

namespace Stubs
{
    public class LicenseServer : StubHttpServer
    {
        public const string Refusal = "This licence server grants no licence.";

        public LicenseServer(int port)
            : base(port)
        {
            Start();
        }

        protected override void Handle(HttpListenerContext context)
        {
            string licence = JsonConvert.SerializeObject(new { IsSuccess = false, SuccessMessage = Refusal });
            Respond(context, HttpStatusCode.OK, JsonConvert.SerializeObject(licence), "application/json");
        }
    }
}
