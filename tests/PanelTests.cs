/*
 * Runs the program's panel, backup, document, courier, event upload and certificate calls against
 * a local panel whose JSON state each test writes through TestEnv.Panel. The constructor gives
 * every test English, a new settings folder and a reset panel state. Results are checked through
 * return values, settings fields, files the panel keeps under PanelDir, and a journal of device
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Api;
using FENROREX.Fiskalizator.Common.Api.CourierDocuments;
using FENROREX.Fiskalizator.Common.Backup;
using FENROREX.Fiskalizator.Common.Certificate;
using FENROREX.Fiskalizator.Common.PrinterGetDocumentsService;
using FENROREX.Fiskalizator.Common.Service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's panel calls against the panel stand-in.
    /// </summary>
    public class PanelTests
    {
        public PanelTests()
        {
            TestEnv.English();
            TestEnv.Settings();
        }

        [Fact]
        public void ServerTimeAndTheLoginCheck()
        {
            var serverTime = PanelHelper.GetCurrentServerTime(TestEnv.Shop);
            // The server time must lie between one minute before and three hours after local time.
            Assert.InRange(serverTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddHours(3));

            Assert.Equal("ok", PanelHelper.ChceckPanelConnection("admin", "secret", TestEnv.Shop));
            Assert.Equal("Wrong login or password. ", PanelHelper.ChceckPanelConnection("admin", "wrong", TestEnv.Shop));
            // An unreachable address on port 1 yields the connection message, not the login
            // message.
            Assert.Equal("No internet connection or wrong shop name", PanelHelper.ChceckPanelConnection("admin", "secret", "127.0.0.1:1"));
        }

        [Fact]
        public void ANewPrinterGetsThePanelsZlotyAndTheShopItsClientId()
        {
            // The new printer's currency, PLN, and the client_id 4711 both come from the shop data
            // written into the panel state.
            Assert.Equal("PLN", PrinterSettings.CreateNew().Currency);
            Assert.Equal(4711, Config.GetShopsData().client_id);
        }

        [Fact]
        public void TheSettingsBackupIsStoredByThePanelAndRestoredFromIt()
        {
            SettingsTests.SaveFiscalPrinter(SettingsTests.FiscalPrinter("Novitus", "Delio", "COM1"));
            string saved = File.ReadAllText(Config.PrintersConfigFilePath);

            // Sending the backup stores the panel's client id and the time of the upload.
            SettingsBackupHelper.SendBackup();
            Assert.Equal(4711, Config.ClientPanelId);
            Assert.True(Config.LastBackupApplicationConfig > DateTime.Now.AddMinutes(-1));

            // Single() asserts that exactly one device folder was created for this installation.
            string device = Directory.GetDirectories(Path.Combine(TestEnv.PanelDir, "panel-data", "backups")).Single();
            string backup = Path.Combine(TestEnv.NewFolder(), "printers.backup");
            new WebClient().DownloadFile("https://" + TestEnv.Shop + "/backups/" + Path.GetFileName(device) + "/config_fiscal_printers/latest", backup);
            // The backup stored on the panel is expected to differ byte for byte from the local
            // settings file.
            Assert.NotEqual(File.ReadAllBytes(Config.PrintersConfigFilePath), File.ReadAllBytes(backup));

            Config.PrintersSettings = Printers.Empty;
            // The printers are emptied first, so matching text after the restore can only come
            // from the backup.
            new RestorePrintersSettings().Restore(backup);
            Assert.Equal(saved, File.ReadAllText(Config.PrintersConfigFilePath));

            DateTime lastBackup = Config.LastBackupApplicationConfig;
            // With "{}" the panel state no longer knows the shop. The next upload then leaves the
            // last backup time unchanged.
            File.WriteAllText(Path.Combine(TestEnv.PanelDir, "state.json"), "{}");
            SettingsBackupHelper.SendBackup();
            Assert.Equal(lastBackup, Config.LastBackupApplicationConfig);
        }

        [Fact]
        public void DocumentsOfAPanelItemPrintOnceThePanelHasThemReady()
        {
            string journal = TestEnv.Journal();
            var printer = SettingsTests.SaveFiscalPrinter(SettingsTests.FiscalPrinter("Novitus", "Delio", "COM1"));
            TestEnv.Panel(new
            {
                items = new Dictionary<string, object>
                {
                    ["order-17"] = new
                    {
                        ready_after = 1,
                        documents = new[] { new { printer = "http://127.0.0.1:" + printer.HTTPServicePort, type = "TestPrinterConnection", body = "" } }
                    }
                }
            });
            var request = new printerGetDocumentsParamsType { printerAccessKey = Config.ValidationKey, itemType = "order", itemId = 17 };

            // The first direct request returns fault code 1284 rather than the documents.
            Assert.Equal(1284, ApiPrinterGetDocuments.GetDocuments(request).errors.faultCode);
            FENROREX.Fiskalizator.Services.Start();
            try
            {
                string item = "{\"printerAccessKey\":\"" + Config.ValidationKey + "\",\"itemType\":\"order\",\"itemId\":17}";
                // The item is posted to the printer's own HTTP service, which must answer 0.
                Assert.Equal(0, AppTests.Post(printer.HTTPServicePort.Value, "PrintDocumentsFromItem", Config.ValidationKey, item));
            }
            finally
            {
                // The finally block stops the services even when the assertion fails.
                FENROREX.Fiskalizator.Services.Stop();
            }
            // The journal line shows the document reached the Novitus device on COM1.
            Assert.Contains("novitus\ttest\tport=COM1", TestEnv.Read(journal));
        }

        [Fact]
        public void CourierLabelsComeOnceGenerated()
        {
            TestEnv.Panel(new { orders = new Dictionary<string, object> { ["1002"] = new { labels = new { count = 2, type = "A4", ready_after = 1 } } } });

            var labels = new ApiCourierHelper().GetCourierLabels(1002);

            Assert.Equal("A4", labels.format);
            Assert.True(labels.IsAny());
            Assert.False(labels.IsError());
            // For an order the panel does not know, the call throws. Assert.Throws requires
            // exactly the Exception type.
            Assert.Throws<Exception>(() => new ApiCouriersDocuments().GetLabelsNumber(999));
        }

        [Fact]
        public void WarningsAndErrorsAreUploadedAndTheLogCleared()
        {
            EventLogger.Log.LogName = "U" + Guid.NewGuid().ToString("N").Substring(0, 11);
            EventLogger.Log.WriteInformation("started");
            EventLogger.Log.WriteWarning("paper low");
            EventLogger.Log.WriteError("printer failed", EventLogger.Log.PanelEventCodes.ConnectionError);

            EventLogger.Log.SendEvents(TestEnv.Shop, "admin", "secret");

            // The file is read newest first, so the error line comes before the warning line.
            var sent = File.ReadAllLines(Path.Combine(TestEnv.PanelDir, "panel-data", "events", "events.jsonl")).Reverse().Take(2).ToArray();
            Assert.Contains("\"details\": \"printer failed\"", sent[0]);
            Assert.Contains("Fiskalizator_conn_error", sent[0]);
            Assert.Contains("\"details\": \"paper low\"", sent[1]);
            using (var log = new EventLog(EventLogger.Log.LogName))
            {
                // After uploading, the log's entries are cleared.
                Assert.Equal(0, log.Entries.Count);
            }
        }

        [Fact]
        public void TheLatestCertificateIsFetchedAndDecrypted()
        {
            // With SSL on, Check fetches the latest certificate and stores the decrypted
            // certificate in CurrentCert.
            Config.SSL = true;
            var certificate = new Certificate();

            new CertificateManager(certificate).Check();

            Assert.NotNull(certificate.CurrentCert);
            Assert.Equal("CN=*.printer.garverel.example", certificate.CurrentCert.Subject);
        }
    }
}
