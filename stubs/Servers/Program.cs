// Starts one of the stand-ins in this folder by hand, on a loopback port, until Ctrl+C.
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            StubHttpServer server;
            if (args.Length >= 5 && args[0] == "cardserver")
                server = new CardServer(int.Parse(args[1]), args[2], args[3], args[4],
                    (args.Length > 5 ? args[5] : "Papercut,ELRONEXExternalID,ELRONEXCustom1,ELRONEXCustom2").Split(','));
            else if (args.Length == 3 && args[0] == "papercut")
                server = new PapercutServer(int.Parse(args[1]), args[2]);
            else if (args.Length == 2 && args[0] == "licence")
                server = new LicenseServer(int.Parse(args[1]));
            else
            {
                Console.Error.WriteLine("usage: Servers.exe cardserver <port> <cards.csv> <apiKey> <password> [<format>,...]");
                Console.Error.WriteLine("       Servers.exe papercut <port> <authToken>");
                Console.Error.WriteLine("       Servers.exe licence <port>");
                return 2;
            }
            Console.WriteLine("{0} listening on {1}", server.GetType().Name, server.Address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
