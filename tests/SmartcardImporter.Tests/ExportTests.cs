using System;
using System.Collections.Generic;
using System.IO;
using SmartcardImporter.API;
using SmartcardImporter.Model;
using Stubs;
using Xunit;
using static SmartcardImporter.Enumeration;

namespace SmartcardImporter.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Expected Custom1 export of the four test cards: each card's Custom1 field followed by
        /// its card number, which the server sends as ESN, with no header line.
        /// </summary>
        private static readonly string[] Custom1Lines = { "STAFF-0001,1000001", "STAFF-0002,1000002", "STUDENT-0003,1000003", "STUDENT-0004,1000004" };

        /// <summary>
        /// PaperCut API settings aimed at a PapercutServer on the given loopback port; apiPassword
        /// is sent as the auth token, so any value other than the server's token makes every call
        /// fault.
        /// </summary>
        private static Settings PapercutApiSettings(int port, string apiPassword)
        {
            return new Settings
            {
                ApiKey = TestSupport.ApiKey,
                PapercutType = "API",
                PapercutServer = "127.0.0.1",
                PapercutPort = port.ToString(),
                PapercutAPIPassword = apiPassword
            };
        }

        [Fact]
        public void GetShouldProcessExport_IsDueOncePerDayAfterTheScheduledTime()
        {
            // Only the time of day of these two values matters for the cases below.
            DateTime midnight = new DateTime(1901, 1, 1, 0, 0, 0);
            DateTime endOfDay = new DateTime(1901, 1, 1, 23, 59, 59, 999);

            // Never run before, with a midnight time that has already passed today, so the export
            // is due.
            Assert.True(Export.GetShouldProcessExport(enumExportFormat.ELRONEXExternalID, DateTime.MinValue, midnight));
            // Never run before, but the time is the last millisecond of the day, which the clock
            // has not reached, so the export is not due yet.
            Assert.False(Export.GetShouldProcessExport(enumExportFormat.ELRONEXExternalID, DateTime.MinValue, endOfDay));
            // Already run today, so the midnight time is not due again.
            Assert.False(Export.GetShouldProcessExport(enumExportFormat.ELRONEXExternalID, DateTime.Now, midnight));
        }

        [Fact]
        public void ElronexExternalID_ReplacesTheOlderCsvWithHeaderAndCards_ThenHasNoRowsLeft()
        {
            string folder = TestSupport.NewFolder();
            string csv = Path.Combine(folder, "cards.csv");
            // An earlier file that DeleteCSVFilePrior must replace rather than append to; the line
            // check below proves its text is gone.
            File.WriteAllText(csv, "older export\n");
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                ELRONEXExternalIDFilePath = folder,
                ELRONEXExternalIDFileName = "cards.csv",
                ELRONEXExternalIDHeaderLine = true,
                ELRONEXExternalIDDeleteCSVFilePrior = true
            };
            using (CardServer server = TestSupport.StartCardServer())
            {
                ProcessExportResult result = TestSupport.Export(enumExportFormat.ELRONEXExternalID, settings, server);

                Assert.True(result.IsSuccess, result.Message);
                Assert.Equal(4, result.RecordCount);
                // The header comes first because HeaderLine is set, and the fourth card has no
                // user name, so its line starts with the comma.
                Assert.Equal(new[] { "ExternalID,CardNumber", "jsmith,1000001", "akhan,1000002", "mlopez,1000003", ",1000004" }, File.ReadAllLines(csv));

                // On the same server all four cards are now marked exported, so the card server
                // answers NOROWS, and the export must still report success, with zero records.
                result = TestSupport.Export(enumExportFormat.ELRONEXExternalID, settings, server);

                Assert.True(result.IsSuccess, result.Message);
                Assert.Equal(0, result.RecordCount);
            }
        }

        [Fact]
        public void ElronexCustom1AndCustom2_WriteTheirFieldAndTheEsnOfEveryCard()
        {
            string folder = TestSupport.NewFolder();
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                ELRONEXCustom1FilePath = folder,
                ELRONEXCustom1FileName = "custom1.csv",
                ELRONEXCustom2FilePath = folder,
                ELRONEXCustom2FileName = "custom2.csv"
            };
            using (CardServer server = TestSupport.StartCardServer())
            {
                // Custom1 and Custom2 are separate formats on the server, so exporting Custom1
                // marks no card as exported for Custom2.
                Assert.True(TestSupport.Export(enumExportFormat.ELRONEXCustom1, settings, server).IsSuccess);
                Assert.True(TestSupport.Export(enumExportFormat.ELRONEXCustom2, settings, server).IsSuccess);
            }

            Assert.Equal(Custom1Lines, File.ReadAllLines(Path.Combine(folder, "custom1.csv")));
            // Each card's Custom2 field followed by its card number.
            Assert.Equal(new[] { "LIB-0001,1000001", "LIB-0002,1000002", "LIB-0003,1000003", "LIB-0004,1000004" },
                File.ReadAllLines(Path.Combine(folder, "custom2.csv")));
        }

        [Fact]
        public void ArchiveFiles_AddsTheExportedCardsToTheMonthsArchive()
        {
            string archive = TestSupport.NewFolder();
            // No file name is set for Custom1 here; the test reads only the archive.
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                ELRONEXCustom1FilePath = TestSupport.NewFolder(),
                ArchiveFiles = true,
                ArchiveFilePath = archive
            };
            using (CardServer server = TestSupport.StartCardServer())
            {
                Assert.True(TestSupport.Export(enumExportFormat.ELRONEXCustom1, settings, server).IsSuccess);
            }

            // The archive name joins the format name, the month and the year with no padding, so a
            // single-digit month adds one digit.
            string monthsArchive = Path.Combine(archive, string.Format("ELRONEXCustom1{0}{1}.csv", DateTime.Now.Month, DateTime.Now.Year));
            // A fresh archive folder holds exactly the lines of this one export.
            Assert.Equal(Custom1Lines, File.ReadAllLines(monthsArchive));
        }

        [Fact]
        public void WrongApiKey_FailsWithTheServersMessageAndWritesNoFile()
        {
            string folder = TestSupport.NewFolder();
            // A key the card server refuses; the export must stop before it creates any file in
            // the folder.
            Settings settings = new Settings { ApiKey = "WRONG-KEY", ELRONEXExternalIDFilePath = folder };
            using (CardServer server = TestSupport.StartCardServer())
            {
                ProcessExportResult result = TestSupport.Export(enumExportFormat.ELRONEXExternalID, settings, server);

                Assert.False(result.IsSuccess);
                // The result message wraps the text the card server sends for a bad key or
                // password.
                Assert.Equal("Exception getting CardExportData from API. Reason: Invalid API key or password.", result.Message);
            }
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void PapercutApi_SetsEachUsersCardNumber_AndSkipsACardWithoutUserName()
        {
            int port = TestSupport.FreePort();
            Settings settings = PapercutApiSettings(port, "papercut-token");
            using (CardServer server = TestSupport.StartCardServer())
            using (PapercutServer papercut = new PapercutServer(port, "papercut-token"))
            {
                ProcessExportResult result = TestSupport.Export(enumExportFormat.Papercut, settings, server);

                Assert.True(result.IsSuccess, result.Message);
                // The fourth card has no user name and gets no call, so three properties are
                // recorded, all under card-number.
                Assert.Equal(new Dictionary<string, string>
                {
                    { "jsmith/card-number", "1000001" },
                    { "akhan/card-number", "1000002" },
                    { "mlopez/card-number", "1000003" }
                }, papercut.UserProperties);
            }
        }

        [Fact]
        public void PapercutApi_AFailedRunLeavesTheCardsDueForTheNextRun()
        {
            int port = TestSupport.FreePort();
            Settings settings = PapercutApiSettings(port, "wrong-token");
            using (CardServer server = TestSupport.StartCardServer())
            using (PapercutServer papercut = new PapercutServer(port, "papercut-token"))
            {
                // The wrong token makes every PaperCut call fault, so the run fails, and it must
                // mark no card exported for Papercut.
                Assert.False(TestSupport.Export(enumExportFormat.Papercut, settings, server).IsSuccess);

                settings.PapercutAPIPassword = "papercut-token";
                // The retry on the same card server gets all four cards back, which shows that the
                // failed run marked none.
                ProcessExportResult result = TestSupport.Export(enumExportFormat.Papercut, settings, server);

                Assert.True(result.IsSuccess, result.Message);
                // RecordCount counts all four cards, including the nameless one that was skipped,
                // while only three properties were set.
                Assert.Equal(4, result.RecordCount);
                Assert.Equal(3, papercut.UserProperties.Count);
            }
        }

        [Fact]
        public void UpdateCalls_FailWhenTheServerRefusesTheKey()
        {
            using (CardServer server = TestSupport.StartCardServer())
            {
                CardsuiteAPI api = new CardsuiteAPI(TestSupport.CardServerAddress(server));
                // Only the key matters here: the update calls carry the key and card ID, and the
                // stub answers a wrong key with Unauthorized.
                Request.UpdateExportedRequest request = new Request.UpdateExportedRequest(TestSupport.Password, "WRONG-KEY", 0, new[] { 1 });

                // Assert.Throws matches the exact type, so each update method must throw a plain
                // Exception, not a subclass, when the key is refused.
                Assert.Throws<Exception>(() => api.CallUpdateDataAPI<object>(CardsuiteAPI.enumAPICall.UPDATEEXPORTEDPAPERCUT, request));
                Assert.Throws<Exception>(() => api.CallUpdateCustom1DataAPI<object>(CardsuiteAPI.enumAPICall.UPDATECUSTOM1EXPORTED, request));
                Assert.Throws<Exception>(() => api.CallUpdateELRONEXCustom1DataAPI<object>(CardsuiteAPI.enumAPICall.UPDATEMSACUSTOM1EXPORTED, request));
                Assert.Throws<Exception>(() => api.CallUpdateELRONEXCustom2DataAPI<object>(CardsuiteAPI.enumAPICall.UPDATEMSACUSTOM2EXPORTED, request));
            }
        }

        [Fact]
        public void PapercutFile_ImportsEveryCardWithServerCommand_ThenDeletesTheTsv()
        {
            string folder = TestSupport.NewFolder();
            string applicationFolder = Path.Combine(TestSupport.StubsFolder, "ServerCommand", "bin", "papercut");
            string imported = Path.Combine(applicationFolder, "server", "bin", "win", "imported-users.tsv");
            File.Delete(imported);
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                PapercutType = "FILE",
                PapercutFilePath = folder,
                PapercutApplicationFolder = applicationFolder
            };
            using (CardServer server = TestSupport.StartCardServer())
            {
                ProcessExportResult result = TestSupport.Export(enumExportFormat.Papercut, settings, server);

                Assert.True(result.IsSuccess, result.Message);
            }
            // The record keeps the first and last column of each TSV line: user name and card
            // number. The fourth card is imported with an empty name, unlike on the API path.
            Assert.Equal(new[] { "jsmith\t1000001", "akhan\t1000002", "mlopez\t1000003", "\t1000004" }, File.ReadAllLines(imported));
            // A successful import deletes the TSV, leaving the export folder empty.
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void PapercutFile_FailsWhenServerCommandFails_AndLeavesTheCardsDue()
        {
            string applicationFolder = TestSupport.NewFolder();
            string bin = Path.Combine(applicationFolder, "server", "bin", "win");
            // server-command can't write its record, so it fails.
            string imported = Path.Combine(bin, "imported-users.tsv");
            Directory.CreateDirectory(imported);
            File.Copy(Path.Combine(TestSupport.StubsFolder, "ServerCommand", "bin", "papercut", "server", "bin", "win", "server-command.exe"),
                Path.Combine(bin, "server-command.exe"));
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                PapercutType = "FILE",
                PapercutFilePath = TestSupport.NewFolder(),
                PapercutApplicationFolder = applicationFolder
            };
            using (CardServer server = TestSupport.StartCardServer())
            {
                // On this path the failure arrives as an exception rather than as an unsuccessful
                // result.
                Exception ex = Assert.Throws<Exception>(() => TestSupport.Export(enumExportFormat.Papercut, settings, server));
                Assert.StartsWith("Papercut import failed", ex.Message);

                // With the blocking directory gone, the same card server hands out all four cards
                // again, showing that the failed import marked none exported.
                Directory.Delete(imported);
                Assert.Equal(4, TestSupport.Export(enumExportFormat.Papercut, settings, server).RecordCount);
            }
            // The record is now a file with one line per card.
            Assert.Equal(4, File.ReadAllLines(imported).Length);
        }

        [Fact]
        public void PapercutFile_FailsWhenTheApplicationFolderHasNoServerCommand()
        {
            // An empty application folder has no server-command.exe, so the export fails before
            // importing anything, and the message names the missing path.
            Settings settings = new Settings
            {
                ApiKey = TestSupport.ApiKey,
                PapercutType = "FILE",
                PapercutFilePath = TestSupport.NewFolder(),
                PapercutApplicationFolder = TestSupport.NewFolder()
            };
            using (CardServer server = TestSupport.StartCardServer())
            {
                Exception ex = Assert.Throws<Exception>(() => TestSupport.Export(enumExportFormat.Papercut, settings, server));

                Assert.StartsWith("Papercut application file does not exist at path", ex.Message);
            }
        }
    }
}
