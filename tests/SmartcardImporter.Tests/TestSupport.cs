/*
 * Shared helpers for the tests: fixed credentials, free loopback ports, stub card servers, fresh
 * folders and service names, single exports and removal of settings. Tests start a CardServer with
 * StartCardServer and pass its address through CardServerAddress. Each test uses unique names and
 * folders so that runs share no state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using SmartcardImporter.API;
using SmartcardImporter.Model;
using Stubs;

namespace SmartcardImporter.Tests
{
    internal static class TestSupport
    {
        public const string ApiKey = "TEST-API-KEY";
        public const string Password = "CHANGE_ME_PASSWORD";

        public static string StubsFolder
        {
            // Reads the stub folder path from the assembly metadata entry keyed StubsFolder; First
            // throws if the entry is missing.
            get { return typeof(TestSupport).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "StubsFolder").Value; }
        }

        public static int FreePort()
        {
            // Binding to port 0 lets the operating system choose a free port, which is read back
            // and then released for a stub server.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static CardServer StartCardServer(params string[] enabledFormats)
        {
            // The card server serves the cards from cards.csv in the Servers stub folder and uses
            // the same key and password the tests send.
            return new CardServer(FreePort(), Path.Combine(StubsFolder, "Servers", "cards.csv"), ApiKey, Password, enabledFormats);
        }

        public static string CardServerAddress(CardServer server)
        {
            return server.Address + "CardsuiteAPI/";
        }

        /// <summary>
        /// Runs one export as the service's timer handler does.
        /// </summary>
        public static ProcessExportResult Export(Enumeration.enumExportFormat format, Settings settings, CardServer server)
        {
            return Model.Export.ProcessExport(format, settings, new CardsuiteAPI(CardServerAddress(server)), Password);
        }

        public static string NewFolder()
        {
            // The GUID in N format is 32 hex digits without hyphens, which gives each call its own
            // folder under the temp path.
            string folder = Path.Combine(Path.GetTempPath(), "SmartcardImporter.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string NewServiceName()
        {
            return "SmartcardImporter.Tests " + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Removes the folder that SettingsManager.GetConfigPath makes for the service.
        /// </summary>
        public static void DeleteSettings(string serviceName)
        {
            // Deletes the folder recursively; Directory.Delete throws if it does not exist.
            Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvmeFen", serviceName), true);
        }
    }
}
