/*
 * Drives each fiscal printer family listed in the theories through the factory, with the default
 * model catalogue loaded, and checks the device calls the driver recorded in a journal. Each test
 * opens a fresh journal through TestEnv.Journal, which can also be given the name of one device
 * call that should fail. It then builds an initialised driver with rebates, purchaser NIP and an
 * on-delivery substitute set, and prints a receipt parsed from the shared cash receipt. The
 * resulting journal text is matched against patterns covering receipts, invoices, cashier login,
 * device errors and the drawer.
 */
using System;
using System.IO;
using System.Linq;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each driver family through the factory and the shipped printer-model catalogue, against
    /// its device stand-in; printing starts behind the licence check, at the driver.
    /// </summary>
    public class FiscalPrinterDriverTests
    {
        /// <summary>
        /// A 45-character name, longer than the 39-character line the invoice buyer patterns show,
        /// so the split across lines is checked.
        /// </summary>
        private static readonly string Company = new string('X', 45);
        /// <summary>
        /// The shared receipt with PaymentForm 1 in place of the card code 2.
        /// </summary>
        private static readonly string PaidInCash = ReceiptTests.Json.Replace("\"PaymentForm\":\"2\"", "\"PaymentForm\":\"1\"");

        public FiscalPrinterDriverTests()
        {
            TestEnv.English();
            TestEnv.Settings();
        }

        /// <summary>
        /// Rebates, purchaser NIP and the on-delivery substitute are set so every driver has them
        /// to print; the catalogue is reloaded before each lookup, and the driver is initialised
        /// before use.
        /// </summary>
        private static FiscalPrinter Driver(string producer, string model, PaymentType onDelivery = PaymentType.Cash)
        {
            var settings = SettingsTests.FiscalPrinter(producer, model, "COM1");
            settings.PrintRebates = true;
            settings.PrintPurchasersNip = true;
            settings.OnDeliveryPayment = onDelivery;
            FiscalPrintersFactory.Instance.LoadDefaultFile();
            var printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(settings);
            printer.InitializePrinter();
            return printer;
        }

        private static Receipt Receipt()
        {
            var receipt = FENROREX.Fiskalizator.Common.Receipt.FromJson(PaidInCash, out _);
            // ResetPaymentType turns the parsed PaymentForm code into PaymentType.
            receipt.ResetPaymentType();
            return receipt;
        }

        private static void AssertJournal(string journal, string expected)
        {
            // Patterns are separated by " ;; " and each is matched on its own against the whole
            // journal, so the order between patterns is not checked, only the order within one
            // pattern; a pattern can span lines with \n.
            string text = string.Join("\n", TestEnv.Read(journal));
            foreach (string pattern in expected.Split(new[] { " ;; " }, StringSplitOptions.None))
                Assert.Matches(pattern, text);
        }

        /// <summary>
        /// Expected journals differ by family. One family sends amounts in hundredths, 1200 for
        /// 12.00 and 2550 for 25.50; another writes 25.5 without trailing zeros; one row sends the
        /// discounted unit price 10.00 and value 20.00 instead of 12.00 and 24.00 with a 4.00
        /// discount.
        /// </summary>
        [Theory]
        [InlineData("Novitus", "Delio", "line\tname=Kubek\t.*vat=A\tprice=12.00\tvalue=24.00\tdiscount=4.00 ;; line\tname=Herbata\t.*vat=B ;; nip\tvalue=5260001246 ;; payment\tcode=0\t.*amount=25.50 ;; sysnum\tvalue=ZAM-17 ;; close\ttotal=25.50 ;; test ;; drawer")]
        [InlineData("Elzab", "Mera", "line\tname=Kubek\t.*vat=A\tprice=12.00\tvalue=24.00\nelzab\tdiscount\tamount=4.00 ;; line\tname=Herbata\t.*vat=B ;; nip\tvalue=5260001246 ;; sysnum\tvalue=ZAM-17 ;; payment\tcode=1\tname=Cash\tamount=25.50 ;; close ;; test ;; drawer")]
        [InlineData("Posnet", "Temo", "ftrcfg\tsn=ZAM-17 ;; trnipset\tni=5260001246 ;; trline\tna=Kubek\til=2\tvt=0\tpr=1200\trn\trw=400 ;; trline\tna=Herbata\til=1\tvt=1\tpr=550 ;; trpayment\tty=0\tre=0\twa=2550 ;; trend\tto=2550 ;; opendrwr")]
        [InlineData("Posnet", "HD E", "ftrcfg\tsn=ZAM-17 ;; trnipset\tni=5260001246 ;; trline\tna=Kubek\til=2\tvt=0 ;; trline\tna=Herbata\til=1\tvt=1 ;; trpayment\tty=0 ;; trend\tto=2550 ;; opendrwr")]
        [InlineData("Posnet", "Thermal", "line\tname=Kubek\t.*vat=A\tprice=12.00\tvalue=24.00\tdiscount=4.00 ;; line\tname=Herbata\t.*vat=B ;; payment\tcode=4\t.*amount=25.50 ;; sysnum\tvalue=#ZAM-17 ;; close\ttotal=25.50 ;; bell")]
        [InlineData("Posnet", "Thermal HS", "open\tdocument=receipt\theader=ZAM-17 ;; line\tname=Kubek\tqty=2\tvat=A\tprice=10.00\tvalue=20.00 ;; line\tname=Herbata\tqty=1\tvat=B ;; close\ttotal=25.50 ;; payment\tcode=4\t.*amount=25.50 ;; bell")]
        [InlineData("Innova", "Profit", "line\tname=Kubek\tqty=2\tvat=A\tprice=12\tdiscount=4 ;; line\tname=Herbata\tqty=1\tvat=B ;; payment\tcode=0\t.*amount=25.5 ;; sysnum\tvalue=ZAM-17 ;; close\ttotal=25.5 ;; test ;; drawer")]
        public void AReceiptReachesTheDeviceAndTheConnectionAndDrawerWork(string producer, string model, string expected)
        {
            string journal = TestEnv.Journal();
            var printer = Driver(producer, model);

            Assert.True(printer.PrintReceipt(Receipt()).Success);
            Assert.True(printer.TestFiscalPrinterConnection().Success);
            Assert.True(printer.OpenDrawer().Success);

            AssertJournal(journal, expected);
        }

        /// <summary>
        /// Each row that prints invoices splits the 45-character buyer after 39 characters, and one
        /// of them also sends the whole name first. Rows with null expect the driver to throw
        /// NotSupportedException.
        /// </summary>
        [Theory]
        [InlineData("Novitus", "Delio", "open\tdocument=invoice\tnumber=FV/1\tcopies=0\tbuyer=X{45}\\|X{39}\\|X{6}\t ;; line\tname=Kubek\t.*vat=A ;; nip\tvalue=5260001246 ;; close\ttotal=25.5")]
        [InlineData("Elzab", "Mera", "open\tdocument=invoice\tnumber=FV/1\tcopies=1\tbuyer=X{39}\\|X{6}\\| ;; line\tname=Herbata\t.*vat=B ;; close")]
        [InlineData("Posnet", "Temo", "trfvinit\tnb=FV/1\tni=NIP:5260001246\tna=X{39}\\|X{6}\tpt=Cash\t ;; trline\tna=Kubek ;; trend")]
        [InlineData("Posnet", "HD E", "trfvbuyer\tna=X{39}\\|X{6}\tni=5260001246 ;; trfvnumber\tnb=FV/1 ;; trline\tna=Herbata ;; trend")]
        [InlineData("Posnet", "Thermal", null)]
        [InlineData("Posnet", "Thermal HS", null)]
        [InlineData("Innova", "Profit", null)]
        public void InvoicesPrintWhereTheDriverPrintsThem(string producer, string model, string expected)
        {
            string journal = TestEnv.Journal();
            var printer = Driver(producer, model);
            // The invoice JSON is the cash receipt with its closing brace removed and invoice
            // fields appended, then wrapped in quotes, the quoted form the receipt parser also
            // accepts.
            string data = "\"" + PaidInCash.TrimEnd('}') + ",\"invoiceNr\":\"FV/1\",\"clientNip\":\"5260001246\",\"clientData\":\"" + Company + "\",\"SaleDate\":\"2026-12-01\",\"CopyCount\":1}\"";
            var invoice = Invoice.FromJson(data, out ErrorCode parsed);
            Assert.True(parsed.Success);

            if (expected == null)
            {
                Assert.Throws<NotSupportedException>(() => printer.PrintInvoice(invoice));
                return;
            }
            Assert.True(printer.PrintInvoice(invoice).Success);
            AssertJournal(journal, expected);
        }

        [Theory]
        [InlineData("Novitus", "Delio", "cashier-in\tname=Anna\ttill=1 ;; cashier-out")]
        [InlineData("Elzab", "Mera", "cashier-in\tname=Anna\ttill=1")]
        [InlineData("Posnet", "Thermal", "cashier-in\tname=Anna\ttill=1 ;; cashier-out\tname=Anna")]
        [InlineData("Posnet", "Thermal HS", "cashier-in\tname=Anna\ttill=1 ;; cashier-out\tname=Anna")]
        [InlineData("Posnet", "Temo", null)]
        [InlineData("Innova", "Profit", null)]
        public void CashiersLogInWhereTheDriverHasIt(string producer, string model, string expected)
        {
            string journal = TestEnv.Journal();
            var printer = Driver(producer, model);

            var login = printer.CashierLogin("Anna", "1");
            var logout = printer.CashierLogout("Anna", "1");

            // Rows with null expect code 1200 from both calls; for the other rows only a
            // successful login and the journal lines are checked.
            if (expected == null)
            {
                Assert.Equal(new[] { 1200, 1200 }, new[] { login.Code, logout.Code });
                return;
            }
            Assert.True(login.Success);
            AssertJournal(journal, expected);
        }

        [Theory]
        [InlineData("Novitus", "Delio", "ReceiptItemEx", 122)]
        [InlineData("Elzab", "Mera", "pReceiptItemEx", 3)]
        [InlineData("Posnet", "Temo", "trline", 853)]
        [InlineData("Posnet", "HD E", "trend", 855)]
        [InlineData("Posnet", "Thermal", "LBTRSLN", 841)]
        [InlineData("Posnet", "Thermal HS", "THLReceive", 753)]
        [InlineData("Innova", "Profit", "TRpfn", 8511)]
        public void AFailingDeviceCallComesBackAsTheDriversError(string producer, string model, string failingCall, int code)
        {
            // Each row names the device call that fails and the code that driver must return for
            // it.
            string journal = TestEnv.Journal(failingCall);
            var result = Driver(producer, model).PrintReceipt(Receipt());

            Assert.False(result.Success);
            Assert.Equal(code, result.Code);
        }

        [Fact]
        public void ANovitusInvoiceWithAFailedItemIsCancelledAndReported()
        {
            // A failing item call on the invoice must make the driver cancel the invoice and
            // return 122.
            string journal = TestEnv.Journal("InvoicePrintItem");
            var invoice = Invoice.FromJson("\"" + PaidInCash.TrimEnd('}') + ",\"invoiceNr\":\"FV/1\",\"clientNip\":\"5260001246\",\"clientData\":\"Firma\"}\"", out _);

            var result = Driver("Novitus", "Delio").PrintInvoice(invoice);

            Assert.Equal(122, result.Code);
            AssertJournal(journal, "cancel");
        }

        [Fact]
        public void APosnetInvoiceNamesTheOnDeliverySubstituteAndCutsItsCommentAtTwoHundred()
        {
            string journal = TestEnv.Journal();
            // A 201-character comment, of which the driver must send only 200; the on-delivery
            // payment is printed under the Cash substitute that Driver sets.
            var invoice = Invoice.FromJson("\"" + PaidInCash.TrimEnd('}') + ",\"invoiceNr\":\"FV/1\",\"clientNip\":\"5260001246\",\"clientData\":\"Firma\",\"additionalText\":\"" + new string('c', 201) + "\"}\"", out _);
            invoice.Receipt.PaymentType = PaymentType.OnDelivery;

            Assert.True(Driver("Posnet", "Temo").PrintInvoice(invoice).Success);

            AssertJournal(journal, "\tpt=Cash\t");
            string comment = TestEnv.Read(journal).Single(l => l.StartsWith("posnet\ttrfvcomment"));
            // Counts the c characters after nc=, which are the comment itself.
            Assert.Equal(200, comment.Substring(comment.IndexOf("nc=") + 3).Count(c => c == 'c'));
        }

        [Theory]
        [InlineData("Novitus", "Delio")]
        [InlineData("Elzab", "Mera")]
        [InlineData("Posnet", "Temo")]
        [InlineData("Posnet", "Thermal")]
        [InlineData("Innova", "Profit")]
        public void PaidOnDeliveryPrintsWhenOnDeliveryIsConfiguredAsItsOwnSubstitute(string producer, string model)
        {
            TestEnv.Journal();
            var receipt = Receipt();
            receipt.PaymentType = PaymentType.OnDelivery;

            // The substitute is set to OnDelivery itself, so the driver must handle payment on
            // delivery directly.
            Assert.True(Driver(producer, model, PaymentType.OnDelivery).PrintReceipt(receipt).Success);
        }

        [Fact]
        public void InnovaStartsEachReceiptAnew()
        {
            string journal = TestEnv.Journal();
            var printer = Driver("Innova", "Profit");

            Assert.True(printer.PrintReceipt(Receipt()).Success);
            Assert.True(printer.PrintReceipt(Receipt()).Success);

            // Two receipts must produce two opens and two closes rather than one open document
            // reused.
            Assert.Equal(2, TestEnv.Read(journal).Count(l => l == "innova\topen\tdocument=receipt"));
            Assert.Equal(2, TestEnv.Read(journal).Count(l => l == "innova\tclose\ttotal=25.5"));
        }

        [Fact]
        public void PosnetThermalTotalsTheLinesAsPrinted()
        {
            string journal = TestEnv.Journal();
            var receipt = Receipt();
            // Each line is 10.01 × 0.333 = 3.33333, printed as 3.33. The total must be the sum of
            // the printed lines, 6.66, and not 6.66666 rounded to 6.67.
            foreach (var item in receipt.Items)
            {
                item.PriceGross = item.PriceGrossBeforeDiscount = 10.01m;
                item.Quantity = 0.333m;
            }

            Assert.True(Driver("Posnet", "Thermal").PrintReceipt(receipt).Success);

            AssertJournal(journal, "value=3.33\t.* ;; close\ttotal=6.66\t");
        }

        [Fact]
        public void PosnetThermalHsSendsAFractionalQuantityWithADotUnderAPolishCulture()
        {
            string journal = TestEnv.Journal();
            var receipt = Receipt();
            receipt.Items[1].Quantity = 1.5m;
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Polish culture uses a comma as the decimal separator, yet the quantity must reach
            // the device as 1.5; the culture is restored in finally because it is thread state.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
            try
            {
                Driver("Posnet", "Thermal HS").PrintReceipt(receipt);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            AssertJournal(journal, "line\tname=Herbata\tqty=1\\.5\t");
        }

        [Fact]
        public void InnovaInDummyModePrintsWithoutADeviceAndRefusesTheDrawer()
        {
            TestEnv.Journal();
            // A static switch, so it is reset in finally to keep it from leaking into other tests.
            PreSettings.AllowDummyPrintersPrinting = true;
            try
            {
                var printer = Driver("Innova", "Profit");
                // In this mode printing returns a result without a device, while opening the
                // drawer is refused with 850.
                Assert.NotNull(printer.PrintReceipt(Receipt()));
                Assert.Equal(850, printer.OpenDrawer().Code);
            }
            finally
            {
                PreSettings.AllowDummyPrintersPrinting = false;
            }
        }

        [Fact]
        public void InnovaReportsADrawerThatDidNotOpen()
        {
            // A failing drawer call must come back as 837.
            TestEnv.Journal("LBDSPdrawer");
            var result = Driver("Innova", "Profit").OpenDrawer();
            Assert.False(result.Success);
            Assert.Equal(837, result.Code);
        }

        [Fact]
        public void PosnetPrintsReverseChargeNamesWithoutTheMarker()
        {
            string journal = TestEnv.Journal();
            var receipt = Receipt();
            // With AsZero set, item names must be followed directly by the next field, with no
            // marker added to the name.
            receipt.AsZero = true;
            Assert.True(Driver("Posnet", "Temo").PrintReceipt(receipt).Success);
            AssertJournal(journal, "trline\tna=Kubek\til ;; trline\tna=Herbata\til");
        }
    }
}
