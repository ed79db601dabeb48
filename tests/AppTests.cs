using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using FENROREX.Fiskalizator;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program (006): its services as the start runs them, and its dialogs.
    /// </summary>
    public class AppTests : IDisposable
    {
        public AppTests()
        {
            TestEnv.English();
            TestEnv.Settings();
            RequestsDispatcher.Listening = true;
        }

        public void Dispose()
        {
            Services.Stop();
        }

        /// <summary>
        /// Posts a panel request to the HTTP listener and reads the error code from the redirect it
        /// answers with.
        /// </summary>
        internal static int Post(int port, string action, string key, string data = "")
        {
            var request = (HttpWebRequest)WebRequest.Create("http://" + Config.HTTPServiceIP + ":" + port + "/");
            request.Method = "POST";
            request.AllowAutoRedirect = false;
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] body = Encoding.UTF8.GetBytes("action=" + action + "&key=" + key + "&data=" + Uri.EscapeDataString(data) + "&redirect=http://panel.invalid/back");
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var answer = System.Web.HttpUtility.ParseQueryString(new Uri(response.Headers["Location"]).Query);
                return int.Parse(answer["ErrorCode"]);
            }
        }

        internal static IFiskalizatorService Soap(int? port)
        {
            return new ChannelFactory<IFiskalizatorService>(Services.Binding(), "http://" + Config.HTTPServiceIP + ":" + port + "/").CreateChannel();
        }

        private static T Shown<T>(T form) where T : Form
        {
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static TControl Find<TControl>(Control form, string name) where TControl : Control
        {
            return (TControl)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void TheStartServesHttpOnTheFiscalPortAndSoapOnTheDocumentPort()
        {
            var fiscal = SettingsTests.SaveFiscalPrinter(SettingsTests.FiscalPrinter("Novitus", "Delio", "COM1"));
            var document = SettingsTests.SaveDocumentPrinter("Office");
            Services.Start();
            int port = fiscal.HTTPServicePort.Value;

            Assert.Equal(0, Post(port, "testConnection", Config.ValidationKey));
            Assert.Equal(103, Post(port, "testConnection", "wrong"));
            RequestsDispatcher.Listening = false;
            Assert.Equal(106, Post(port, "testConnection", Config.ValidationKey));
            RequestsDispatcher.Listening = true;
            Assert.True(RequestsDispatcher.StartProcessing());
            try
            {
                Assert.Equal(117, Post(port, "testConnection", Config.ValidationKey));
                Assert.Equal(103, Post(port, "testConnection", "wrong"));
                Assert.Equal(117, Post(port, "testConnection", Config.ValidationKey));
            }
            finally
            {
                RequestsDispatcher.StopProcessing(1);
            }

            var soap = Soap(document.SOAPServicePort);
            Assert.True(soap.CheckFiskalizatorConnection(Config.ValidationKey));
            Assert.False(soap.CheckFiskalizatorConnection("wrong"));

            Config.PrintersSettings = Printers.Empty;
            Assert.Equal(131, Post(port, "PrintReceipt", Config.ValidationKey, ReceiptTests.Json));
        }

        [Fact]
        public void APrinterAddedInTheEditorIsServedAfterTheRestart()
        {
            Services.Start();
            PrinterSettings added;
            using (var editor = Shown(new FiscalPrinterForm(PrinterSettings.CreateNew())))
            {
                Find<ComboBox>(editor, "cmbProducer").SelectedItem = "Elzab";
                Find<ComboBox>(editor, "cmbModel").SelectedItem = "Mera";
                Find<ComboBox>(editor, "cmbPort").Text = "COM3";
                Find<TextBox>(editor, "txtPanelName").Text = "Till";
                Find<Button>(editor, "btnSave").PerformClick();
                Assert.Equal(DialogResult.OK, editor.DialogResult);
                added = editor.PrinterSettings;
            }
            MainForm.SavePrinter(added);

            var saved = Config.PrintersSettings.Single();
            Assert.Equal(new[] { "Elzab", "Mera", "COM3", "Till" }, new[] { saved.FiscalPrinterProducer, saved.FiscalPrinterModel, saved.FiscalPrinterPort, saved.PrinterPanelName });
            Assert.Equal(0, Post(saved.HTTPServicePort.Value, "testConnection", Config.ValidationKey));
        }

        [Fact]
        public void FiscalPrintsStopAtTheLicenceCheckOverHttpAndSoap()
        {
            var fiscal = SettingsTests.SaveFiscalPrinter(SettingsTests.FiscalPrinter("Novitus", "Delio", "COM1"));
            var document = SettingsTests.SaveDocumentPrinter("Office");
            Services.Start();

            Assert.Equal(200, Post(fiscal.HTTPServicePort.Value, "PrintTestReceipt", Config.ValidationKey, "23"));
            var receipt = Receipt.FromJson(ReceiptTests.Json, out _);
            Assert.Equal(200, Soap(document.SOAPServicePort).PrintReceipt(Config.ValidationKey, receipt, fiscal.HTTPServicePort.Value).Code);
        }

        [Fact]
        public void VatMappingGivesTheEditedRatesOnSaveAndTheOldOnesOnCancel()
        {
            var rates = VatRates.CreateDefault();
            using (var dialog = Shown(new VatConfiguration(rates, "Delio")))
            {
                Find<DataGridView>(dialog, "vatDataGrid").Rows[0].Cells[1].Value = "G";
                Find<Button>(dialog, "btnCancel").PerformClick();
                Assert.Equal("A", dialog.Rates.GetSymbolByVat(23, false, '\0'));
            }
            using (var dialog = Shown(new VatConfiguration(rates, "Delio")))
            {
                Find<DataGridView>(dialog, "vatDataGrid").Rows[0].Cells[1].Value = "G";
                Find<Button>(dialog, "btnSave").PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.Equal("G", dialog.Rates.GetSymbolByVat(23, false, '\0'));
            }
        }

        [Fact]
        public void AdvancedOptionsAreSaved()
        {
            var printer = SettingsTests.FiscalPrinter("Posnet", "HD E", "COM1");
            using (var dialog = Shown(new AdvancedPrinterSettingsForm(printer)))
            {
                Find<CheckBox>(dialog, "chkUniqueId").Checked = true;
                Find<CheckBox>(dialog, "chkPrintNip").Checked = true;
                Find<RadioButton>(dialog, "rbQr").Checked = true;
                Find<ComboBox>(dialog, "cbxOnDeliveryPaymentForms").SelectedValue = PaymentType.Other;
                Find<Button>(dialog, "btnSave").PerformClick();
            }
            Assert.True(printer.IdentifyReceiptItems);
            Assert.True(printer.PrintPurchasersNip);
            Assert.Equal(SystemNumberType.QrCode, printer.PrintSystemNumber);
            Assert.Equal(PaymentType.Other, printer.OnDeliveryPayment);
        }

        [Fact]
        public void TheCalroTixVariantKeepsThePaymentChoiceWhereItIs()
        {
            var branch = Config.AppBranch;
            Config.AppBranch = ApplicationBranch.CalroTix;
            try
            {
                using (var dialog = Shown(new AdvancedPrinterSettingsForm(SettingsTests.FiscalPrinter("Posnet", "HD E", "COM1"))))
                {
                    Assert.True(Find<TextBox>(dialog, "lblOnDeliveryPaymentCaption").Top > Find<TextBox>(dialog, "textBox2").Bottom);
                    Assert.True(Find<ComboBox>(dialog, "cbxOnDeliveryPaymentForms").Bottom < Find<GroupBox>(dialog, "grpReceiptInfo").Height);
                }
            }
            finally
            {
                Config.AppBranch = branch;
            }
        }

        [Fact]
        public void PrinterListsOrderTheirRows()
        {
            foreach (var (name, id) in new[] { ("Zeta", "10"), ("Alfa", "2"), ("Beta", "7") })
            {
                var printer = SettingsTests.FiscalPrinter("Novitus", "Delio", "COM" + id);
                printer.PrinterPanelName = name;
                printer.PrinterID = id;
                SettingsTests.SaveFiscalPrinter(printer);
            }
            var document = DocumentPrinterSettings.CreateNew();
            document.PrinterPanelName = "Office";
            var documents = new DocumentPrinters(document);

            Assert.Equal(new[] { "Alfa", "Beta", "Zeta" }, PrintersDataSource.CreateDataSource().Select(r => r.PanelName));
            Config.PrintersSettings.Single(p => p.PrinterID == "2").PrinterPanelName = "Omega";
            Assert.Equal(new[] { "Beta", "Omega", "Zeta", "Office" },
                PrintersAllDataSource.CreateDataSource(Config.PrintersSettings, documents, Config.HTTPServiceIP).Select(r => r.PanelName));
        }
    }
}
