/*
 * Runs document printing end to end. The constructor saves a fiscal printer and a uniquely named
 * document printer and then starts the services, and Dispose stops them, so every test gets its
 * own running servers. Requests come in through the fiscal printer's HTTP port or go straight to
 * the document printer's SOAP port, and results are checked by counting the jobs recorded in the
 * reader's job log. Tests that print orders or labels first load their panel data through
 * TestEnv.Panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROREX.Fiskalizator;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.PrinterServer;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Document printing through the PDF-reader stand-in, over HTTP and SOAP as the start serves them.
    /// </summary>
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// The bundled label PDF, Base64-encoded once and used as the payload of every print
        /// request, so each printed copy has that resource's byte length.
        /// </summary>
        private static readonly string Pdf = Convert.ToBase64String(FENROREX.Fiskalizator.Common.Properties.Resources.test_label_print);
        /// <summary>
        /// A GUID suffix keeps this test's printer name unique, so jobs logged by other tests or
        /// earlier runs in the shared log are not counted.
        /// </summary>
        private readonly string printerName = "Office-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly PrinterSettings fiscal;
        private readonly DocumentPrinterSettings document;

        public DocumentTests()
        {
            TestEnv.English();
            TestEnv.Settings();
            TestEnv.Journal();
            fiscal = SettingsTests.SaveFiscalPrinter(SettingsTests.FiscalPrinter("Novitus", "Delio", "COM1"));
            document = SaveDocumentPrinter(printerName);
            // Started last so that the services see both saved printers; because xUnit creates a
            // new instance per test, every test starts and stops them.
            Services.Start();
        }

        public void Dispose()
        {
            Services.Stop();
        }

        private static DocumentPrinterSettings SaveDocumentPrinter(string name)
        {
            var printer = DocumentPrinterSettings.CreateNew();
            printer.PrinterName = name;
            // The reader type and its path are set together; the path comes from the registry
            // lookup that the failure test removes.
            printer.PDFReader = ReaderType.Adobe.ToString();
            printer.PDFReaderPath = PrinterServerHelper.GetReaderPath(ReaderType.Adobe);
            printer.FiscalPrinterPort = "COM1";
            printer.FiscalPrinterProducer = "Novitus";
            printer.FiscalPrinterModel = "Delio";
            var printers = Config.DocumentPrintersSettings.DeepCopy();
            printers.Add(printer);
            printers.SaveOnConfig();
            return printer;
        }

        /// <summary>
        /// The jobs the reader stand-in printed for a printer: the size of each printed PDF.
        /// </summary>
        private static List<int> Printed(string printer)
        {
            // Reads tab-separated lines in which field 0 is the printer name, field 2 the byte
            // size and field 3 the status, and counts only lines marked printed. The log sits
            // where PDFREADER_OUTPUT points, with a fixed default, and a missing log means nothing
            // was printed.
            string log = Path.Combine(Environment.GetEnvironmentVariable("PDFREADER_OUTPUT") ?? "/tmp/fiskalizator-printouts", "jobs.log");
            return File.Exists(log)
                ? File.ReadAllLines(log).Select(l => l.Split('\t')).Where(f => f[0] == printer && f[3] == "printed").Select(f => int.Parse(f[2])).ToList()
                : new List<int>();
        }

        private string Url(DocumentPrinterSettings printer)
        {
            // The document printer is addressed by its SOAP port on the HTTP service IP.
            return "http://" + Config.HTTPServiceIP + ":" + printer.SOAPServicePort;
        }

        [Fact]
        public void PdfsSentOverHttpArePrinted()
        {
            // One batch entry whose DocumentBody is itself a JSON array of two PDFs; the empty
            // body below is rejected with 105.
            string batch = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new { Printer = Url(document), DocumentType = "Pdf", DocumentBody = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { Pdf, Pdf }) } });
            Assert.Equal(0, AppTests.Post(fiscal.HTTPServicePort.Value, "PrintDocument", Config.ValidationKey, batch));
            Assert.Equal(105, AppTests.Post(fiscal.HTTPServicePort.Value, "PrintDocument", Config.ValidationKey, ""));

            // makeSoapRequest passes a SOAP PrintPDF call through the fiscal printer's HTTP port,
            // adding one more PDF.
            string soap = "{\"printerAddress\":\"" + Url(document) + "\",\"soapMethodName\":\"PrintPDF\",\"soapMethodParameters\":{\"UniqueKey\":\"" + Config.ValidationKey + "\",\"pdfsBase64\":[\"" + Pdf + "\"]}}";
            Assert.Equal(0, AppTests.Post(fiscal.HTTPServicePort.Value, "makeSoapRequest", Config.ValidationKey, soap));

            // Two PDFs from the batch plus one forwarded make 3 jobs.
            Assert.Equal(3, Printed(printerName).Count);
        }

        [Fact]
        public void PdfsAndTestPagesSentOverSoapArePrinted()
        {
            var soap = AppTests.Soap(document.SOAPServicePort);
            // Jobs print in call order: one PDF, three copies of it, then the test page and then
            // the test label.
            Assert.True(soap.PrintPDF(Config.ValidationKey, new List<string> { Pdf }).Success);
            Assert.True(soap.PrintPDFForMultipleCopies(Config.ValidationKey, new List<string> { Pdf }, 3).Success);
            Assert.True(soap.PrintTestDocument(Config.ValidationKey).Success);
            Assert.True(soap.PrintTestLabelDocument(Config.ValidationKey).Success);

            int label = FENROREX.Fiskalizator.Common.Properties.Resources.test_label_print.Length;
            int page = FENROREX.Fiskalizator.Common.Properties.Resources.tmp.Length;
            // The test page is the tmp resource and every other job is the label PDF, so the byte
            // sizes identify each job.
            Assert.Equal(new[] { label, label, label, label, page, label }, Printed(printerName));
        }

        [Fact]
        public void AnOrdersDocumentsArePrintedAndItsReceiptStopsAtTheLicenceCheck()
        {
            // Order 1001 offers an invoice, a sales confirmation and a fiscal receipt built from
            // the shared receipt JSON.
            TestEnv.Panel(new
            {
                orders = new Dictionary<string, object>
                {
                    ["1001"] = new
                    {
                        lines = new[] { new { name = "Kubek", quantity = 2 } },
                        documents = new Dictionary<string, object>
                        {
                            ["vat_invoice"] = true, ["sales_confirmation"] = true,
                            ["fiscal_receipt"] = Newtonsoft.Json.JsonConvert.DeserializeObject(ReceiptTests.Json)
                        }
                    }
                }
            });
            var order = new Order { Sn = 1001, DocumentsToPrint = new List<Order.DocumentType> { Order.DocumentType.VatInvoice, Order.DocumentType.SalesConfirmation, Order.DocumentType.FiscalReceipt } };

            // The full order is sent first and then the invoice alone. The invoice and
            // confirmation print from the first call and the invoice again from the second, for 3
            // jobs; the receipt is reported in ErrorMessage with 200 and the confirmation is not
            // reported.
            var result = AppTests.Soap(document.SOAPServicePort).PrintOrderDocument(Config.ValidationKey, order);
            var invoiceAlone = AppTests.Soap(document.SOAPServicePort).PrintOrderDocument(Config.ValidationKey, new Order { Sn = 1001, DocumentsToPrint = new List<Order.DocumentType> { Order.DocumentType.VatInvoice } });

            Assert.Equal(3, Printed(printerName).Count);
            Assert.Contains("Fiscal receipt: 200", result.ErrorMessage);
            Assert.DoesNotContain("Sales confirmation", result.ErrorMessage);
            Assert.True(invoiceAlone.Success);
        }

        [Fact]
        public void AMissingOrderDocumentIsReportedOnce()
        {
            // Only the invoice exists for order 1003, so the requested confirmation is missing.
            TestEnv.Panel(new { orders = new Dictionary<string, object> { ["1003"] = new { documents = new Dictionary<string, object> { ["vat_invoice"] = true } } } });
            var order = new Order { Sn = 1003, DocumentsToPrint = new List<Order.DocumentType> { Order.DocumentType.VatInvoice, Order.DocumentType.SalesConfirmation } };

            var result = AppTests.Soap(document.SOAPServicePort).PrintOrderDocument(Config.ValidationKey, order);

            Assert.Single(Printed(printerName));
            // Splitting on the label leaves exactly one part after it only when the missing
            // document is reported once.
            Assert.Single(result.ErrorMessage.Split(new[] { "Sales confirmation:" }, StringSplitOptions.None).Skip(1));

            // After the shop name is changed, the same request fails as a whole with code 1.
            Config.ShopName = "127.0.0.1:1";
            Assert.Equal(1, AppTests.Soap(document.SOAPServicePort).PrintOrderDocument(Config.ValidationKey, order).Code);
        }

        [Fact]
        public void CourierLabelsArePrintedAndA4LabelsOnTheAlternativePrinter()
        {
            string a4Printer = printerName + "-A4";
            // A second document printer is saved after the services started, so a restart is
            // needed before its SOAP port is served.
            var alternative = SaveDocumentPrinter(a4Printer);
            Services.Restart();
            TestEnv.Panel(new
            {
                orders = new Dictionary<string, object>
                {
                    ["1002"] = new { labels = new { count = 2, type = "A6" } },
                    ["1004"] = new { labels = new { count = 1, type = "A4" } }
                }
            });
            var soap = AppTests.Soap(document.SOAPServicePort);

            // AlternativePrint names the A4 printer by its port. Order 1002's two A6 labels go to
            // the main printer and order 1004's A4 label goes to the alternative.
            Assert.True(soap.PrintCourierDocument(Config.ValidationKey, new Order { Sn = 1002, AlternativePrint = alternative.SOAPServicePort.Value }).Success);
            Assert.True(soap.PrintCourierDocument(Config.ValidationKey, new Order { Sn = 1004, AlternativePrint = alternative.SOAPServicePort.Value }).Success);

            Assert.Equal(2, Printed(printerName).Count);
            Assert.Single(Printed(a4Printer));
        }

        [Fact]
        public void PrintingFailsWithoutAReaderAPrinterOrAPdf()
        {
            // Deleting the reader's App Paths key makes the reader lookup fail with 901. The key
            // and its default value are restored in finally because later tests find the reader
            // the same way.
            const string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AcroRd32.exe";
            string reader = PrinterServerHelper.GetReaderPath(ReaderType.Adobe);
            var soap = AppTests.Soap(document.SOAPServicePort);
            Registry.LocalMachine.DeleteSubKeyTree(key);
            try
            {
                Assert.Equal(901, soap.PrintTestDocument(Config.ValidationKey).Code);
            }
            finally
            {
                using (var restored = Registry.LocalMachine.CreateSubKey(key))
                    restored.SetValue("", reader);
            }

            // Giving the fiscal printer's HTTP port as the target port is refused with 110.
            Assert.Equal(110, soap.PrintTestDocument(Config.ValidationKey, fiscal.HTTPServicePort.Value).Code);
            // Text that is not Base64 is reported per PDF with 903, and nothing reaches the
            // printer.
            Assert.Equal(903, soap.PrintPDF(Config.ValidationKey, new List<string> { "not base64!" }).Errors.Single().Code);
            Assert.Empty(Printed(printerName));
        }
    }
}
