/*
 * Shows a dialog bound to one PrinterSettings object. The constructor loads the printer-model
 * catalogue, the port list and the connection types, then LoadSettings copies the object's values
 * into the controls. Choosing a maker refills the model list, and choosing the connection type
 * switches between the serial port box and the address and port fields. Save gathers the controls
 * into a PrinterSettingsLight, passes it to SettingsComparer, then writes the values into the
 * object; Cancel leaves the object untouched.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.FiscalPrinters.helpers;
using FENROREX.Fiskalizator.Common.Helpers;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// Edits a fiscal printer's main settings: maker and model from the printer-model catalogue,
    /// a serial port or an address and port for network printers, and what the printer is used
    /// for. Save logs the changes and writes them into the edited settings.
    /// </summary>
    public class FiscalPrinterForm : FiskalizatorForm
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The caller's own object: Save changes it in place, and the PrinterSettings property
        /// returns this same instance.
        /// </summary>
        private readonly PrinterSettings _editedPrinter;
        private TableLayoutPanel tblFields;
        private ComboBox cmbProducer;
        private ComboBox cmbModel;
        private ComboBox cmbConnection;
        private ComboBox cmbPort;
        private TextBox txtAddressIp;
        private NumericUpDown numNetworkPort;
        private TextBox txtPanelName;
        private CheckBox chkPanelEnable;
        private CheckBox chkListener;
        private CheckBox chkReceipt;
        private CheckBox chkInvoice;
        private NumericUpDown numBuyerLines;
        private NumericUpDown numNameLength;
        private TextBox txtCurrency;
        private TextBox txtDefaultVat;
        private CheckBox chkNoVat;
        private Button btnSave;
        private Button btnCancel;

        public FiscalPrinterForm(PrinterSettings editedPrinter)
        {
            if (editedPrinter == null)
            {
                throw new ArgumentNullException("editedPrinter");
            }
            _editedPrinter = editedPrinter;

            InitializeComponent();
            Loc.Localize(this);
            this.Text = "ZmianaGlownychUstawienDrukarki".TranslateKey();

            // The lists are filled before LoadSettings, because a DropDownList combo cannot select
            // a value that is not in its items.
            PrintersInfoProvider.Instance.Load();
            cmbProducer.Items.AddRange(PrintersInfoProvider.Instance.Producers.ToArray());
            cmbPort.Items.AddRange(FiscalPrintersFactory.Instance.AvailablePorts.ToArray());
            cmbConnection.DataSource = Enum.GetValues(typeof(PrinterConnectionTypes));
            LoadSettings();
        }

        public PrinterSettings PrinterSettings
        {
            get { return _editedPrinter; }
        }

        private void LoadSettings()
        {
            // The maker is set first: its SelectedIndexChanged handler fills cmbModel, and only
            // after that can the stored model be selected.
            cmbProducer.SelectedItem = _editedPrinter.FiscalPrinterProducer;
            cmbModel.SelectedItem = _editedPrinter.FiscalPrinterModel;
            cmbConnection.SelectedItem = _editedPrinter.PrinterConnectionType;
            // cmbPort keeps the default editable style, so Text can hold a port that is not in the
            // available list.
            cmbPort.Text = _editedPrinter.FiscalPrinterPort;
            txtAddressIp.Text = _editedPrinter.PrinterAddressIp;
            // Negative stored numbers are clamped to 0, because NumericUpDown.Value throws when
            // set below Minimum, which is 0 here.
            numNetworkPort.Value = Math.Max(0, _editedPrinter.PrinterNetworkPort);
            txtPanelName.Text = _editedPrinter.PrinterPanelName;
            chkPanelEnable.Checked = _editedPrinter.PanelEnable;
            chkListener.Checked = _editedPrinter.HTTPListenerOn;
            chkReceipt.Checked = _editedPrinter.CanPrintReceipt;
            chkInvoice.Checked = _editedPrinter.CanPrintInvoice;
            numBuyerLines.Value = Math.Max(0, _editedPrinter.MaxBuyerDataLineNumber);
            numNameLength.Value = Math.Max(0, _editedPrinter.MaxCharProductName);
            txtCurrency.Text = _editedPrinter.Currency;
            txtDefaultVat.Text = _editedPrinter.DefaultVat;
            chkNoVat.Checked = _editedPrinter.NoVat;
        }

        private void cmbProducer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The model list is rebuilt on every maker change, so any earlier model selection is
            // dropped; the names come from the catalogue entries of the chosen maker.
            cmbModel.Items.Clear();
            if (cmbProducer.SelectedItem != null)
                cmbModel.Items.AddRange(PrintersInfoProvider.Instance.ModelsByProducer(cmbProducer.SelectedItem.ToString()).Select(m => (object)m.ModelName).ToArray());
        }

        private void cmbConnection_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is a boxed enum, so Equals is used; every connection type other than
            // InternetConnection is treated as serial here.
            bool network = Equals(cmbConnection.SelectedItem, PrinterConnectionTypes.InternetConnection);
            cmbPort.Enabled = !network;
            txtAddressIp.Enabled = numNetworkPort.Enabled = network;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            bool network = Equals(cmbConnection.SelectedItem, PrinterConnectionTypes.InternetConnection);
            // Convert.ToString turns an unselected (null) maker or model into an empty string, and
            // a network printer stores an empty serial port.
            var light = new PrinterSettingsLight
            {
                ListenerOn = chkListener.Checked,
                PanelEnable = chkPanelEnable.Checked,
                PrinterModel = Convert.ToString(cmbModel.SelectedItem),
                PrinterProducer = Convert.ToString(cmbProducer.SelectedItem),
                PrinterPort = network ? "" : cmbPort.Text,
                CanPrintInvoice = chkInvoice.Checked,
                CanPrintReceipt = chkReceipt.Checked,
                MaxBuyerDataLineNumber = (int)numBuyerLines.Value,
                MaxCharProductName = (int)numNameLength.Value,
                Currency = txtCurrency.Text,
                DefaultVat = txtDefaultVat.Text,
                NoVat = chkNoVat.Checked,
                PrinterPanelName = txtPanelName.Text
            };
            // This runs before any field of _editedPrinter is assigned, so the comparer sees the
            // old values against the new ones.
            new SettingsComparer().PrinterMainSettings(_editedPrinter, light);

            _editedPrinter.HTTPListenerOn = light.ListenerOn;
            _editedPrinter.PanelEnable = light.PanelEnable;
            _editedPrinter.FiscalPrinterModel = light.PrinterModel;
            _editedPrinter.FiscalPrinterProducer = light.PrinterProducer;
            _editedPrinter.FiscalPrinterPort = light.PrinterPort;
            _editedPrinter.CanPrintInvoice = light.CanPrintInvoice;
            _editedPrinter.CanPrintReceipt = light.CanPrintReceipt;
            _editedPrinter.MaxBuyerDataLineNumber = light.MaxBuyerDataLineNumber;
            _editedPrinter.MaxCharProductName = light.MaxCharProductName;
            _editedPrinter.Currency = light.Currency;
            _editedPrinter.DefaultVat = light.DefaultVat;
            _editedPrinter.NoVat = light.NoVat;
            _editedPrinter.PrinterPanelName = light.PrinterPanelName;
            // Connection type, IP address and network port are not in PrinterSettingsLight, so
            // they skip the comparison; the address and port are stored even for a serial printer.
            _editedPrinter.PrinterConnectionType = network ? PrinterConnectionTypes.InternetConnection : PrinterConnectionTypes.SerialConnection;
            _editedPrinter.PrinterAddressIp = txtAddressIp.Text;
            _editedPrinter.PrinterNetworkPort = (int)numNetworkPort.Value;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tblFields = new TableLayoutPanel();
            this.cmbProducer = new ComboBox();
            this.cmbModel = new ComboBox();
            this.cmbConnection = new ComboBox();
            this.cmbPort = new ComboBox();
            this.txtAddressIp = new TextBox();
            this.numNetworkPort = new NumericUpDown();
            this.txtPanelName = new TextBox();
            this.chkPanelEnable = new CheckBox();
            this.chkListener = new CheckBox();
            this.chkReceipt = new CheckBox();
            this.chkInvoice = new CheckBox();
            this.numBuyerLines = new NumericUpDown();
            this.numNameLength = new NumericUpDown();
            this.txtCurrency = new TextBox();
            this.txtDefaultVat = new TextBox();
            this.chkNoVat = new CheckBox();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numNetworkPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBuyerLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNameLength)).BeginInit();
            this.tblFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblFields
            // 
            this.tblFields.ColumnCount = 2;
            this.tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260F));
            this.tblFields.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 230F));
            this.tblFields.Location = new System.Drawing.Point(12, 12);
            this.tblFields.Name = "tblFields";
            this.tblFields.Size = new System.Drawing.Size(500, 440);
            this.tblFields.TabIndex = 0;
            this.AddRow("ProducentDrukarki", "Producent drukarki", this.cmbProducer);
            this.AddRow("ModelDrukarki", "Model drukarki", this.cmbModel);
            this.AddRow("TypPolaczenia", "Typ połączenia", this.cmbConnection);
            this.AddRow("PortDrukarki", "Port drukarki", this.cmbPort);
            this.AddRow("AdresIP", "Adres IP", this.txtAddressIp);
            this.AddRow("PortInternetowy", "Port internetowy", this.numNetworkPort);
            this.AddRow("NazwaDrukarkiWPanelu", "Nazwa drukarki w panelu", this.txtPanelName);
            this.AddRow("DostepnaDlaWydrukowWPanelu", "Dostępna dla wydruków w panelu", this.chkPanelEnable);
            this.AddRow("NasluchHttp", "Nasłuch HTTP", this.chkListener);
            this.AddRow("ParagonyFiskalne", "Paragony fiskalne", this.chkReceipt);
            this.AddRow("FakturyVat", "Faktury VAT", this.chkInvoice);
            this.AddRow("IloscLiniiNabywcy", "Ilość linii nabywcy", this.numBuyerLines);
            this.AddRow("IloscZnakowNazwyTowaru", "Ilość znaków nazwy towaru", this.numNameLength);
            this.AddRow("WalutaEwidencyjnaDrukarkiWybierzTakaSamaJakaJestUstawionaWUrzadzeniu", "Waluta ewidencyjna drukarki", this.txtCurrency);
            this.AddRow("DlaTowarowDoZamowienBezVATNaParagonieFiskalnymDrukujStawkeVAT", "Dla towarów do zamówień bez VAT na paragonie fiskalnym drukuj stawkę VAT", this.txtDefaultVat);
            this.AddRow("PozwalajNaWydrukParagonowFiskalnychBezVATDoZamowienPochodzacychSpozaWybranegoKraju", "Pozwalaj na wydruk paragonów fiskalnych bez VAT", this.chkNoVat);
            this.cmbProducer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbProducer.Name = "cmbProducer";
            this.cmbProducer.SelectedIndexChanged += new EventHandler(this.cmbProducer_SelectedIndexChanged);
            this.cmbModel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbModel.Name = "cmbModel";
            this.cmbConnection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbConnection.Name = "cmbConnection";
            this.cmbConnection.SelectedIndexChanged += new EventHandler(this.cmbConnection_SelectedIndexChanged);
            this.cmbPort.Name = "cmbPort";
            this.txtAddressIp.Name = "txtAddressIp";
            this.numNetworkPort.Maximum = 65535;
            this.numNetworkPort.Name = "numNetworkPort";
            this.txtPanelName.Name = "txtPanelName";
            this.chkPanelEnable.Name = "chkPanelEnable";
            this.chkListener.Name = "chkListener";
            this.chkReceipt.Name = "chkReceipt";
            this.chkInvoice.Name = "chkInvoice";
            this.numBuyerLines.Maximum = 10;
            this.numBuyerLines.Name = "numBuyerLines";
            this.numNameLength.Maximum = 100;
            this.numNameLength.Name = "numNameLength";
            this.txtCurrency.Name = "txtCurrency";
            this.txtDefaultVat.Name = "txtDefaultVat";
            this.chkNoVat.Name = "chkNoVat";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(296, 462);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(105, 27);
            this.btnSave.TabIndex = 1;
            this.btnSave.Tag = "Zapisz";
            this.btnSave.Text = "Zapisz";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(407, 462);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(105, 27);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Tag = "Anuluj";
            this.btnCancel.Text = "Anuluj";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // FiscalPrinterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 501);
            this.Controls.Add(this.tblFields);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FiscalPrinterForm";
            ((System.ComponentModel.ISupportInitialize)(this.numNetworkPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numBuyerLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numNameLength)).EndInit();
            this.tblFields.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each call appends one row: the label goes in column 0 and the field in column 1 at the
        /// current RowCount, which is then incremented, so rows appear in call order.
        /// </summary>
        private void AddRow(string tag, string text, Control field)
        {
            var label = new Label { Tag = tag, Text = text, AutoSize = false, Dock = DockStyle.Fill };
            field.Dock = DockStyle.Fill;
            this.tblFields.Controls.Add(label, 0, this.tblFields.RowCount);
            this.tblFields.Controls.Add(field, 1, this.tblFields.RowCount);
            this.tblFields.RowCount++;
        }
    }
}
