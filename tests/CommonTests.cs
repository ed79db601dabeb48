/*
 * Exercises the shared configuration code, receipt parsing and correction, VAT mapping and logging
 * against the real settings files, a SQLite log database and the Windows event log. Each test
 * class prepares its environment in its constructor through TestEnv, and xUnit builds a new
 * instance for each test, so every test starts from English messages and, where asked, the
 * settings TestEnv prepares. The static printer helpers on SettingsTests build and persist printer
 * entries, and the document and driver tests reuse them. Config is static shared state, so tests
 * write through it and then read back what the code under test stored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Backup;
using FENROREX.Fiskalizator.Common.Helpers;
using FENROREX.Fiskalizator.Common.Service;
using SQLite;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        public SettingsTests()
        {
            TestEnv.English();
            TestEnv.Settings();
        }

        /// <summary>
        /// Builds an unsaved fiscal printer entry with only producer, model and serial port set;
        /// everything else keeps what CreateNew gives, such as the HTTP service port the tests
        /// later read back.
        /// </summary>
        internal static PrinterSettings FiscalPrinter(string producer, string model, string port)
        {
            var printer = PrinterSettings.CreateNew();
            printer.FiscalPrinterProducer = producer;
            printer.FiscalPrinterModel = model;
            printer.FiscalPrinterPort = port;
            return printer;
        }

        internal static PrinterSettings SaveFiscalPrinter(PrinterSettings printer)
        {
            // Works on a deep copy and saves it whole, so the live list is not changed before
            // SaveOnConfig persists the copy.
            var printers = Config.PrintersSettings.DeepCopy();
            printers.Add(printer);
            printers.SaveOnConfig();
            return printer;
        }

        internal static DocumentPrinterSettings SaveDocumentPrinter(string name, int? port = null)
        {
            var printer = DocumentPrinterSettings.CreateNew();
            printer.PrinterName = name;
            // Only an explicit port is assigned; otherwise the port from CreateNew stays. A
            // requested port that is already taken ends up moved on, as the port test shows with
            // busyPort + 1 becoming busyPort + 2.
            if (port != null)
                printer.SOAPServicePort = port;
            var printers = Config.DocumentPrintersSettings.DeepCopy();
            printers.Add(printer);
            printers.SaveOnConfig();
            return printer;
        }

        [Fact]
        public void TheThreeSettingsFilesAreSavedLoadedAndAcceptedForRestore()
        {
            // Writes all three settings files, then reloads them from disk, so every assertion
            // below checks what was persisted rather than values still in memory.
            var fiscal = SaveFiscalPrinter(FiscalPrinter("Novitus", "Delio", "COM1"));
            SaveDocumentPrinter("Office");
            Config.ClientPanelId = 7;
            string key = Config.ValidationKey;

            Config.Load();

            Assert.Equal(TestEnv.Shop, Config.ShopName);
            Assert.Equal(7, Config.ClientPanelId);
            Assert.Equal(key, Config.ValidationKey);
            var loaded = Config.PrintersSettings.Single();
            Assert.Equal("Delio", loaded.FiscalPrinterModel);
            Assert.Equal(fiscal.HTTPServicePort, loaded.HTTPServicePort);
            // The default VAT mapping survives the round trip: 23 percent, not exempt and with no
            // forced symbol, maps to A.
            Assert.Equal("A", loaded.GetSymbolByVat(23, false, '\0'));
            Assert.Equal("Office", Config.DocumentPrintersSettings.Single().PrinterName);

            // Each restore target must accept the bytes of its own freshly written file.
            new RestoreProgramConfig().Save(File.ReadAllBytes(Config.ConfigFilePath));
            new RestorePrintersSettings().Save(File.ReadAllBytes(Config.PrintersConfigFilePath));
            new RestorePrintersDocumentsSettings().Save(File.ReadAllBytes(Config.DocumentPrintersConfigPath));

            // Rewriting the application version inside the program config must make its restore
            // refuse the file, and giving the program config to the printers restore must be
            // rejected as the wrong format.
            byte[] otherVersion = Encoding.UTF8.GetBytes(File.ReadAllText(Config.ConfigFilePath).Replace(Config.ApplicationVersion, "0.0.0.1"));
            Assert.Equal("Wrong config version", Assert.Throws<Exception>(() => new RestoreProgramConfig().Save(otherVersion)).Message);
            Assert.Equal("Wrong file format", Assert.Throws<Exception>(() => new RestorePrintersSettings().Save(File.ReadAllBytes(Config.ConfigFilePath))).Message);
        }

        [Fact]
        public void PortsAreUniqueAcrossBothPrinterKindsAndSkipPortsInUse()
        {
            // Port 0 lets the OS choose a free port, and the listener stays open to keep that port
            // in use for the whole test, so the search must step past it.
            var busy = new TcpListener(IPAddress.Any, 0);
            busy.Start();
            int busyPort = ((IPEndPoint)busy.LocalEndpoint).Port;
            try
            {
                // With no printer ID a busy port is not accepted and the next one is returned, so
                // busyPort gives busyPort + 1, provided that next port is free on the machine.
                Assert.Equal(busyPort + 1, Config.CheckOrFindAvailablePrinterPort(null, busyPort));

                var fiscal = FiscalPrinter("Novitus", "Delio", "COM1");
                fiscal.HTTPServicePort = busyPort + 1;
                SaveFiscalPrinter(fiscal);
                // A printer's own port counts as available when it is checked with that printer's
                // ID, so re-checking a saved printer does not move it.
                Assert.Equal(busyPort + 1, Config.CheckOrFindAvailablePrinterPort(fiscal.PrinterID, busyPort + 1));

                // busyPort + 1 now belongs to the fiscal printer, so a document printer asking for
                // it gets busyPort + 2; ports are unique across both kinds of printer.
                var document = SaveDocumentPrinter("Office", busyPort + 1);
                Assert.Equal(busyPort + 2, document.SOAPServicePort);
                // busyPort + 2 is now held by the document printer, so the next free port is
                // busyPort + 3.
                Assert.Equal(busyPort + 3, Config.CheckOrFindAvailablePrinterPort(null, busyPort + 2));
            }
            finally
            {
                // Released in finally so that a failed assertion does not leave the port bound for
                // later tests.
                busy.Stop();
            }
        }

        [Fact]
        public void UpdatingOneOfTwoNetworkPrintersKeepsTheOther()
        {
            // The two network printers share producer, model and network port and differ only in
            // IP address, so Update has to replace just the edited entry and leave the other
            // alone.
            var first = FiscalPrinter("Posnet", "Temo", "");
            first.PrinterConnectionType = PrinterConnectionTypes.InternetConnection;
            first.PrinterAddressIp = "192.0.2.10";
            first.PrinterNetworkPort = 6001;
            SaveFiscalPrinter(first);
            var second = FiscalPrinter("Posnet", "Temo", "");
            second.PrinterConnectionType = PrinterConnectionTypes.InternetConnection;
            second.PrinterAddressIp = "192.0.2.11";
            second.PrinterNetworkPort = 6001;
            SaveFiscalPrinter(second);

            var printers = Config.PrintersSettings.DeepCopy();
            // The edit is made on a separate deep copy, so Update receives an object that is not
            // the one already in the list and has to find its target itself.
            var edited = printers.Single(p => p.PrinterAddressIp == "192.0.2.11").DeepCopy();
            edited.PrinterPanelName = "Till 2";
            printers.Update(edited);

            Assert.Equal(new[] { "192.0.2.10", "192.0.2.11" }, printers.Select(p => p.PrinterAddressIp).OrderBy(a => a));
            Assert.Equal("Till 2", printers.Single(p => p.PrinterAddressIp == "192.0.2.11").PrinterPanelName);
        }

        [Fact]
        public void SettingsChangesAreLoggedAsNewThenOld()
        {
            // A unique log name keeps out entries from earlier runs, so the single entry read
            // below is the one this call wrote.
            EventLogger.Log.LogName = "S" + Guid.NewGuid().ToString("N").Substring(0, 11);
            var oldRates = VatRates.CreateDefault();
            var newRates = oldRates.DeepCopy();
            newRates.AddRate(new VatRate(23, "B", false));
            // Adding a 23 percent rate under another symbol changes the rates, and the comparer
            // logs that change for the given printer model.
            new SettingsComparer().PrinterVatRates(oldRates, newRates, "Delio");

            using (var log = new EventLog(EventLogger.Log.LogName))
            {
                string message = log.Entries.Cast<EventLogEntry>().Single().Message;
                // The order is checked through the ToString forms of both rate sets: the new set
                // first, then the old one in parentheses.
                Assert.Contains(newRates + " (" + oldRates + ")", message);
            }
        }

        [Fact]
        public void RequestsAndResponsesAreLoggedToSqliteAndTheLogIsDeleted()
        {
            // Each Log call adds one row to LogRequest.db3 in the log directory, in call order,
            // with the log type's name stored as text.
            LogRequestHelper.Log(LogType.Request, "{\"action\":\"PrintReceipt\"}");
            LogRequestHelper.Log(LogType.Response, "{\"ErrorCode\":0}");
            string db = Path.Combine(LogRequestHelper.GetLogDbDirectoryPath, "LogRequest.db3");

            using (var connection = new SQLiteConnection(db))
            {
                var rows = connection.Table<Logs>().ToList();
                Assert.Equal(new[] { "Request", "Response" }, rows.Select(r => r.Type));
                Assert.Equal("{\"ErrorCode\":0}", rows[1].Log);
            }
            // The connection above is disposed before this call, so the file is not held open;
            // DeleteLogDb must report success and the file must be gone afterwards.
            Assert.True(LogRequestHelper.DeleteLogDb());
            Assert.False(File.Exists(db));
        }
    }

    public class ReceiptTests
    {
        /// <summary>
        /// Only the messages are set to English here; tests that need printer settings call
        /// TestEnv.Settings themselves.
        /// </summary>
        public ReceiptTests()
        {
            TestEnv.English();
        }

        /// <summary>
        /// Two items: 2 × 10.00 plus 1 × 5.50 gives the 25.50 total. The first item's pre-discount
        /// price of 12.00, less a rebate of 2 per unit, makes a 4.00 discount over its quantity of
        /// 2, which the driver journals show. PaymentForm 2 is read as card.
        /// </summary>
        internal const string Json = "{\"SystemNumber\":\"ZAM-17\",\"CashierName\":\"Anna\",\"TotalPaid\":\"25.50\",\"TotalPaidInCurrency\":\"25.50\"," +
            "\"TotalGrossPrice\":\"25.50\",\"TotalGrossPriceInCurrency\":\"25.50\",\"PaymentForm\":\"2\",\"purchaserNip\":\"5260001246\"," +
            "\"Items\":[{\"Name\":\"Kubek\",\"PriceGross\":\"10.00\",\"Vat\":\"23\",\"VatFree\":\"false\",\"Quantity\":\"2\",\"PriceGrossBeforeDiscount\":\"12.00\",\"RebateApplied\":\"true\",\"RebateAmount\":\"2\"}," +
            "{\"Name\":\"Herbata\",\"PriceGross\":\"5.50\",\"Vat\":\"8\",\"VatFree\":\"false\",\"Quantity\":\"1\"}]}";

        [Fact]
        public void ReceiptIsReadFromPlainQuotedAndBase64Json()
        {
            // The same receipt is given as plain JSON, wrapped in quotes, and as Base64 of its
            // UTF-8 bytes, and each form must yield identical values.
            foreach (string form in new[] { Json, "\"" + Json + "\"", Convert.ToBase64String(Encoding.UTF8.GetBytes(Json)) })
            {
                Receipt receipt = Receipt.FromJson(form, out ErrorCode error);
                Assert.True(error.Success);
                Assert.Equal("ZAM-17", receipt.SystemNumber);
                Assert.Equal(25.50m, receipt.TotalPaid);
                Assert.Equal(PaymentType.Card, receipt.PaymentType);
                Assert.Equal(new[] { "Kubek", "Herbata" }, receipt.Items.Select(i => i.Name));
                Assert.Equal(12.00m, receipt.Items[0].PriceGrossBeforeDiscount);
                // Items are linked back to their receipt after parsing.
                Assert.Same(receipt, receipt.Items[1].Parent);
            }

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under en-US, where the comma is not the decimal separator, amounts written with
            // commas must still parse.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            try
            {
                Receipt comma = Receipt.FromJson(Json.Replace("\"10.00\"", "\"10,00\"").Replace("\"25.50\"", "\"25,50\""), out ErrorCode parsed);
                Assert.True(parsed.Success);
                Assert.Equal(10.00m, comma.Items[0].PriceGross);
                Assert.Equal(25.50m, comma.TotalPaid);
            }
            finally
            {
                // Culture is thread state shared with later tests, so it is restored even when an
                // assertion fails.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ReceiptErrorsAreReportedByCode()
        {
            // Error codes: an empty object gives 107, truncated JSON gives 105, a non-numeric VAT
            // gives 108, and a receipt with no items also gives 108.
            Receipt.FromJson("{}", out ErrorCode tooShort);
            Receipt.FromJson("{\"Items\": [", out ErrorCode notJson);
            Receipt.FromJson(Json.Replace("\"Vat\":\"8\"", "\"Vat\":\"eight\""), out ErrorCode badNumber);
            Receipt.FromJson("{\"TotalPaid\":\"0\",\"Items\":[]}", out ErrorCode noItems);
            Assert.Equal(new[] { 107, 105, 108, 108 }, new[] { tooShort, notJson, badNumber, noItems }.Select(e => e.Code));

            // A gross total of 30.00 against items summing to 25.50 fails with 108 and no receipt.
            // When the driver name given as the third argument is the one passed here, the same
            // mismatch is accepted.
            string wrongTotal = Json.Replace("\"TotalGrossPrice\":\"25.50\"", "\"TotalGrossPrice\":\"30.00\"");
            Assert.Null(Receipt.FromJson(wrongTotal, out ErrorCode sum));
            Assert.Equal(108, sum.Code);
            Assert.NotNull(Receipt.FromJson(wrongTotal, out ErrorCode novitus, "NovitusFiscalPrinter"));
            Assert.True(novitus.Success);
        }

        [Fact]
        public void PaymentTypeComesFromThePanelCodeOrIsCash()
        {
            // A numeric form is read as a payment code, so 4 gives transfer. A form that is not a
            // code falls back to cash rather than being matched by its text.
            var coded = new Receipt { PaymentForm = "4" };
            coded.ResetPaymentType();
            var named = new Receipt { PaymentForm = "Przelew" };
            named.ResetPaymentType();
            Assert.Equal(PaymentType.Transfer, coded.PaymentType);
            Assert.Equal(PaymentType.Cash, named.PaymentType);
        }

        [Fact]
        public void VatRatesMapRatesExemptAndForcedSymbols()
        {
            // Defaults: 23 maps to A, the exempt flag overrides the rate and gives E, a non-zero
            // forced symbol is returned as it is, and a rate with no entry gives null.
            var rates = VatRates.CreateDefault();
            Assert.Equal("A", rates.GetSymbolByVat(23, false, '\0'));
            Assert.Equal("E", rates.GetSymbolByVat(23, true, '\0'));
            Assert.Equal("G", rates.GetSymbolByVat(23, false, 'G'));
            Assert.Null(rates.GetSymbolByVat(7, false, '\0'));

            // After 8 percent is added as F there are four rates. The other symbol lookup returns
            // 5 for 8 percent and an empty string, not null, for an unmapped rate.
            rates.AddRate(new VatRate(8, "F", false));
            Assert.Equal("F", rates.GetSymbolByVat(8, false, '\0'));
            Assert.Equal(4, rates.Rates.Count);
            Assert.Equal("5", rates.GetVatSymbolNewPosnet(new ReceiptItem { Vat = 8 }, '\0'));
            Assert.Equal("", rates.GetVatSymbolNewPosnet(new ReceiptItem { Vat = 7 }, '\0'));
        }

        [Fact]
        public void ATestPrintAtAnUnmappedRateIsRefused()
        {
            // This test needs printer settings, which the class constructor does not load.
            TestEnv.Settings();
            var printer = FiscalPrintersFactory.Instance.GetPrinterByDriver("NovitusFiscalPrinter", "", SettingsTests.FiscalPrinter("Novitus", "Delio", "COM1"), false);
            // A test receipt at 7 percent, which has no symbol, returns null and leaves code 19 in
            // LastError; at 23 percent the receipt is built.
            Assert.Null(HttpWorker.TestPrints.StandardTestReceipt(7, '\0', printer, new Option(false, false, false, "PLN")));
            Assert.Equal(19, HttpWorker.TestPrints.LastError.Code);
            Assert.NotNull(HttpWorker.TestPrints.StandardTestReceipt(23, '\0', printer, new Option(false, false, false, "PLN")));
        }

        [Fact]
        public void ProductNameCarriesTheIdOnceAndFitsTheLine()
        {
            // Runs of whitespace and the newline collapse to single spaces, and an id already in
            // the name is not added again, so both inputs give the same text.
            var item = new ReceiptItem { Name = "Produkt   testowy\n(123456)", PanelId = "123456" };
            Assert.Equal("Produkt testowy (123456)", Config.GetFinalProductName(item, '\0', 40, false, true));
            Assert.Equal("Produkt testowy (123456)", Config.GetFinalProductName(new ReceiptItem { Name = "Produkt testowy", PanelId = "123456" }, '\0', 40, false, true));
            // At width 16 the name is cut so that the id still fits: 7 letters, a space and the
            // 8-character id make exactly 16.
            Assert.Equal("Produkt (123456)", Config.GetFinalProductName(item, '\0', 16, false, true));
            // With the fourth flag set and the fifth cleared, the result fills the 13-character
            // width exactly.
            Assert.Equal("Produkt t -oo", Config.GetFinalProductName(new ReceiptItem { Name = "Produkt testowy" }, '\0', 13, true, false));
            // The extra argument 10 pads the name with spaces to 10 characters.
            Assert.Equal("Tea       ", Config.GetFinalProductName(new ReceiptItem { Name = "Tea" }, '\0', 40, false, true, 10));
            // GetDecimal accepts a comma separator, and for text that is not a number it returns 0
            // rather than throwing.
            Assert.Equal(4.12m, Config.GetDecimal("4,12"));
            Assert.Equal(0m, Config.GetDecimal("four"));
        }

        [Fact]
        public void ReceiptCorrectorFillsCurrenciesAndRefusesFreeItems()
        {
            var receipt = Receipt.FromJson(Json, out _);
            receipt.Currency = "eur";
            // The first item is marked as a bonus before any correction runs.
            receipt.Items[0].bonus = true;
            // With the flag false, the pre-discount price of 12.00 is left as it is. With the flag
            // true, the currency is upper-cased, the order currency becomes PLN and the first
            // item's pre-discount price is reset to its price, 10.00.
            Assert.True(new ReceiptCorrector(receipt, false).Process().Success);
            Assert.Equal(12.00m, receipt.Items[0].PriceGrossBeforeDiscount);
            Assert.True(new ReceiptCorrector(receipt, true).Process().Success);
            Assert.Equal("EUR", receipt.Currency);
            Assert.Equal("PLN", receipt.OrderCurrency);
            Assert.Equal(10.00m, receipt.Items[0].PriceGrossBeforeDiscount);

            // A zero-priced item is refused with code 24.
            receipt.Items[1].PriceGross = 0;
            Assert.Equal(24, new ReceiptCorrector(receipt, true).Process().Code);
        }
    }
}
