// Stand-in for the maker's card server (the CardsuiteAPI that API/CardSuiteAPI.cs calls), which
// can't be had here. It serves the cards of a data file (cards.csv beside it) to the card export
// calls, remembers which cards each export format has marked exported, and answers the export
// configuration with the formats it was started with.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Stubs
{
    public class CardServer : StubHttpServer
    {
        private static readonly Dictionary<string, string> FetchCalls = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "getpapercutexportdata", "Papercut" },
            { "getcustom1exportdata", "ELRONEXExternalID" },
            { "getmsacustom1exportdata", "ELRONEXCustom1" },
            { "getmsacustom2exportdata", "ELRONEXCustom2" }
        };

        private static readonly Dictionary<string, string> UpdateCalls = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "updatepapercutexported", "Papercut" },
            { "updatecustom1exported", "ELRONEXExternalID" },
            { "updateELRONEXCustom1exported", "ELRONEXCustom1" },
            { "updateELRONEXCustom2exported", "ELRONEXCustom2" }
        };

        private class Card
        {
            public string CardID;
            public string UserName;
            public string CardNumber;
            public string Custom1;
            public string Custom2;
        }

        private readonly List<Card> _cards;
        private readonly string _apiKey;
        private readonly string _password;
        private readonly List<string> _enabledFormats;
        private readonly HashSet<string> _exported = new HashSet<string>();

        /// <summary>
        /// Every request received, answered or refused.
        /// </summary>
        public int RequestCount { get; private set; }

        /// <param name="cardsFile">CSV with a header line: CardID,UserName,CardNumber,Custom1,Custom2.</param>
        /// <param name="enabledFormats">Papercut, ELRONEXExternalID, ELRONEXCustom1 and/or ELRONEXCustom2.</param>
        public CardServer(int port, string cardsFile, string apiKey, string password, IEnumerable<string> enabledFormats)
            : base(port)
        {
            _cards = File.ReadAllLines(cardsFile).Skip(1).Where(line => line.Trim() != "").Select(line => line.Split(','))
                .Select(f => new Card { CardID = f[0], UserName = f[1], CardNumber = f[2], Custom1 = f[3], Custom2 = f[4] }).ToList();
            _apiKey = apiKey;
            _password = password;
            _enabledFormats = enabledFormats.ToList();
            Start();
        }

        protected override void Handle(HttpListenerContext context)
        {
            RequestCount++;
            NameValueCollection query = context.Request.QueryString;
            string path = context.Request.Url.AbsolutePath;
            string call = path.Substring(path.LastIndexOf('/') + 1);
            string format;

            if (path.IndexOf("/api/cardexport/", StringComparison.OrdinalIgnoreCase) < 0)
                Error(context, HttpStatusCode.NotFound, "No such call: " + path);
            // The update calls carry only the key and the card ID.
            else if (query["Key"] != _apiKey || (!UpdateCalls.ContainsKey(call) && query["Password"] != _password))
                Error(context, HttpStatusCode.Unauthorized, "Invalid API key or password.");
            else if (call.Equals("getexportconfiguration", StringComparison.OrdinalIgnoreCase))
                Json(context, new[]
                {
                    new
                    {
                        IsSuccess = true,
                        ErrorMessage = (string)null,
                        PapercutEnabled = _enabledFormats.Contains("Papercut"),
                        ELRONEXExternalIDEnabled = _enabledFormats.Contains("ELRONEXExternalID"),
                        ELRONEXCustom1Enabled = _enabledFormats.Contains("ELRONEXCustom1"),
                        ELRONEXCustom2Enabled = _enabledFormats.Contains("ELRONEXCustom2")
                    }
                });
            else if (FetchCalls.TryGetValue(call, out format))
                Fetch(context, format);
            else if (UpdateCalls.TryGetValue(call, out format))
            {
                _exported.Add(format + "/" + query["cardID"]);
                Respond(context, HttpStatusCode.OK, "", "application/json");
            }
            else
                Error(context, HttpStatusCode.NotFound, "No such call: " + path);
        }

        /// <summary>
        /// The cards not yet exported for the format, in the shape its Call...API method reads.
        /// </summary>
        private void Fetch(HttpListenerContext context, string format)
        {
            List<Card> cards = _cards.Where(c => !_exported.Contains(format + "/" + c.CardID)).ToList();
            if (cards.Count == 0)
            {
                Error(context, HttpStatusCode.NotFound, "NOROWS");
                return;
            }
            switch (format)
            {
                case "Papercut":
                    Json(context, cards.Select(c => new { c.CardID, Key = c.UserName, c.CardNumber }));
                    break;
                case "ELRONEXExternalID":
                    Json(context, cards.Select(c => new { c.CardID, Custom1 = c.UserName, ESN = c.CardNumber }));
                    break;
                case "ELRONEXCustom1":
                    Json(context, cards.Select(c => new { c.CardID, c.Custom1, ESN = c.CardNumber }));
                    break;
                default:
                    Json(context, cards.Select(c => new { c.CardID, c.Custom2, ESN = c.CardNumber }));
                    break;
            }
        }

        private static void Json(HttpListenerContext context, object body)
        {
            Respond(context, HttpStatusCode.OK, JsonConvert.SerializeObject(body), "application/json");
        }

        private static void Error(HttpListenerContext context, HttpStatusCode status, string message)
        {
            Respond(context, status, JsonConvert.SerializeObject(new { Message = message }), "application/json");
        }
    }
}
