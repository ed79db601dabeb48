/*
 * Edits a fiscal printer's advanced receipt options in a dialog: item ID, amount rebates, buyer
 * NIP, the payment form printed for on-delivery orders and, on some printers, how the order number
 * is printed. The constructor builds the controls, fills the payment combo box from the printer
 * factory and trims the layout for Calrotix. Load sets translated captions, and Shown copies the
 * printer's stored flags into the checkboxes and radio buttons. Save passes old and new values to
 * SettingsComparer, then writes them straight into the PrinterSettings passed in, which is edited
 * in place rather than copied, so Cancel leaves it untouched.
 */
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace FENROREX.Fiskalizator
{
    public class AdvancedPrinterSettingsForm : FiskalizatorForm
    {
        /// <summary>
        /// Combo box item pairing a payment type with its translated label; its property names are
        /// bound as strings through DisplayMember and ValueMember, so renaming them breaks the
        /// binding.
        /// </summary>
        private class OnDeliveryPayment
        {
            internal static OnDeliveryPayment Create(PaymentType paymentType, string displayName)
            {
                return new OnDeliveryPayment(paymentType, displayName);
            }

            private OnDeliveryPayment(PaymentType paymentType, string displayName)
            {
                PaymentType = paymentType;
                DisplayName = displayName;
            }

            public PaymentType PaymentType { get; private set; }
            public string DisplayName { get; private set; }
        }

        private PrinterSettings _editedPrinter;
        private SettingsComparer _settingsComparer;
        private GroupBox grpReceiptInfo;
        private TextBox textBox2;
        private TextBox textBox1;
        private CheckBox chkPrintRebates;
        private CheckBox chkUniqueId;
        private System.ComponentModel.IContainer components = null;
        private Label llblInfo;
        private Panel panelSystemNumer;
        private RadioButton rbQr;
        private RadioButton rbBarcode;
        private RadioButton rbSystemNumer;
        private Panel panel1;
        private Button btnSave;
        private Button btnCancel;
        private Panel panel3;
        private Panel panel2;
        private Panel panel4;
        private Panel panel5;
        private CheckBox chkPrintNip;
        private TextBox lblOnDeliveryPaymentCaption;
        private ComboBox cbxOnDeliveryPaymentForms;
        /// <summary>
        /// Radio choice carried to Save; nothing updates it while the order number panel stays
        /// hidden, so Save then writes SystemNumber.
        /// </summary>
        private SystemNumberType systemNumber = SystemNumberType.SystemNumber;

        public AdvancedPrinterSettingsForm(PrinterSettings editedPrinter)
        {
            if (editedPrinter == null)
            {
                throw new ArgumentNullException("editedPrinter");
            }

            _editedPrinter = editedPrinter;
            _settingsComparer = new SettingsComparer();

            InitializeComponent();
            InitializePaymentOnDeliveryOptions();
            PrepareWindowStyle();
        }

        /// <summary>
        /// Shows the order number panel only for the delio and hd e models, compared after ToLower,
        /// outside Calrotix, and checks the radio button matching the stored value, with unknown
        /// values falling back to the plain number. Checking a button fires
        /// rbSystemNumer_CheckedChanged, which copies the choice into systemNumber.
        /// </summary>
        private void InitializePrinterSystemNumerOption()
        {
            var model = _editedPrinter.FiscalPrinterModel.ToLower();
            // The variant that hides panel5 for good keeps it hidden.
            var useSpecialSettingsForSystemNumer = (model == "delio" || model == "hd e") && !ApplicationType.IsCalrotix;
            if (useSpecialSettingsForSystemNumer)
            {
                panel5.Show();
                var setting = this._editedPrinter.PrintSystemNumber;
                if (this._editedPrinter.PrintSystemNumber == SystemNumberType.BarCode) rbBarcode.Checked = true;
                else if (this._editedPrinter.PrintSystemNumber == SystemNumberType.QrCode) rbQr.Checked = true;
                else rbSystemNumer.Checked = true;
            }
            else
            {
                panel5.Hide();
            }
        }

        public PrinterSettings PrinterSettings
        {
            get
            {
                return _editedPrinter;
            }
        }

        private void PrepareWindowStyle()
        {
            // Hides the order number panel, the last one in the group. With panel5 at 120 high,
            // the group shrinks from 418 to 298 and the form loses 120; the payment controls
            // above it stay where they are.
            if (ApplicationType.IsCalrotix)
            {
                textBox1.Text = "OpcjaTaPozwalaNaJednoznacznaIdentyfikacjeTowaruPoprzezDodanieDoNazwyIDTowaruZPaneluGarveRelShop".TranslateKey() + ".";
                panel5.Hide();
                grpReceiptInfo.Height = grpReceiptInfo.Height - panel5.Height;
                this.Height -= panel5.Height;
            }
        }

        /// <summary>
        /// Asks the printer factory whether the edited printer supports a custom payment form; any
        /// failure there is logged and treated as no, so the Other entry is left out.
        /// </summary>
        private void InitializePaymentOnDeliveryOptions()
        {
            bool supportsCustomNames;
            try
            {
                FiscalPrintersFactory.Instance.LoadDefaultFile();
                supportsCustomNames = FiscalPrintersFactory.Instance.GetPrinterBySettings(_editedPrinter).SupportsCustomPaymentForm();
            }
            catch (Exception ex)
            {
                supportsCustomNames = false;
                EventLogger.Log.WriteError("BladPrzyProbiePobraniaDostepnychModeliDrukarek".TranslateKey() + ": " + ex.FullMessage());
            }

            // ToList runs the iterator once so the same items back both the binding and the lookup
            // below.
            var dataSource = PaymentTypes(supportsCustomNames).ToList();
            cbxOnDeliveryPaymentForms.DataSource = dataSource;
            cbxOnDeliveryPaymentForms.DisplayMember = "DisplayName";
            cbxOnDeliveryPaymentForms.ValueMember = "PaymentType";

            // A stored value missing from the list falls back to the first entry: Other saved on a
            // printer now reporting no custom names selects Cash. The list always holds at least
            // three entries, so First has an item.
            PaymentType currentValue = _editedPrinter.OnDeliveryPayment;
            if (dataSource.Any(such => currentValue == such.PaymentType))
            {
                cbxOnDeliveryPaymentForms.SelectedValue = currentValue;
            }
            else
            {
                cbxOnDeliveryPaymentForms.SelectedValue = dataSource.First().PaymentType;
            }
        }

        /// <summary>
        /// SettingsComparer is called before the fields are overwritten, so it still sees the
        /// printer's previous values next to the new ones from the controls.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            _settingsComparer.PrinterAdvancedSettings(_editedPrinter, chkUniqueId.Checked, chkPrintRebates.Checked, chkPrintNip.Checked, (PaymentType)cbxOnDeliveryPaymentForms.SelectedValue, this.systemNumber);
            _editedPrinter.IdentifyReceiptItems = chkUniqueId.Checked;
            _editedPrinter.PrintRebates = chkPrintRebates.Checked;
            _editedPrinter.PrintPurchasersNip = chkPrintNip.Checked;
            if (cbxOnDeliveryPaymentForms.SelectedValue is PaymentType)
            {
                _editedPrinter.OnDeliveryPayment = (PaymentType)cbxOnDeliveryPaymentForms.SelectedValue;
            }
            _editedPrinter.PrintSystemNumber = this.systemNumber;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Yields Cash, Credit and Transfer always, then Other only when custom names are
        /// supported; this order is the combo box order and decides the fallback entry.
        /// </summary>
        private IEnumerable<OnDeliveryPayment> PaymentTypes(bool supportsCustomNames)
        {
            yield return OnDeliveryPayment.Create(PaymentType.Cash, "GotowkaS".TranslateKey());
            yield return OnDeliveryPayment.Create(PaymentType.Credit, "kredyt".TranslateKey());
            yield return OnDeliveryPayment.Create(PaymentType.Transfer, "przelew".TranslateKey());
            if (supportsCustomNames)
            {
                yield return OnDeliveryPayment.Create(PaymentType.Other, "innaZaPobraniem".TranslateKey());
            }
        }

        /// <summary>
        /// Copies the stored flags into the controls when the form first appears, after the
        /// constructor and Load have run.
        /// </summary>
        private void tmpAdvancedPrinter_Shown(object sender, EventArgs e)
        {
            chkUniqueId.Checked = _editedPrinter.IdentifyReceiptItems;
            chkPrintRebates.Checked = _editedPrinter.PrintRebates;
            chkPrintNip.Checked = _editedPrinter.PrintPurchasersNip;
            InitializePrinterSystemNumerOption();
            grpReceiptInfo.Focus();
        }

        /// <summary>
        /// Shared by all three radio buttons; whichever is checked sets the value, and the call
        /// raised for the button being unchecked sets that same value again.
        /// </summary>
        private void rbSystemNumer_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbSystemNumer.Checked) this.systemNumber = SystemNumberType.SystemNumber;
            if (this.rbBarcode.Checked) this.systemNumber = SystemNumberType.BarCode;
            if (this.rbQr.Checked) this.systemNumber = SystemNumberType.QrCode;
        }

        /// <summary>
        /// Sets translated captions, each ending in a colon, for three controls after Loc.Localize
        /// has processed the form.
        /// </summary>
        private void AdvancedPrinterSettingsForm_Load(object sender, EventArgs e)
        {
            AACE.Localization.Loc.Localize(this);

            llblInfo.Text = "NumerZamowieniaJako".TranslateKey() + ":";
            rbBarcode.Text = "kodKreskowy".TranslateKey() + ":";
            lblOnDeliveryPaymentCaption.Text = "DlaZamowienPlatnoscPrzyOdbiorzeJakoFormeZaplatyNaParagonieFiskalnymBadxFakturzeVATDrukuj".TranslateKey() + ":";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: grpReceiptInfo starts 418 high with panel5 at its bottom, the three
        /// radio buttons dock to the top of panelSystemNumer and share one CheckedChanged handler,
        /// and rbSystemNumer starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.grpReceiptInfo = new System.Windows.Forms.GroupBox();
            this.lblOnDeliveryPaymentCaption = new System.Windows.Forms.TextBox();
            this.cbxOnDeliveryPaymentForms = new System.Windows.Forms.ComboBox();
            this.chkPrintNip = new System.Windows.Forms.CheckBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.llblInfo = new System.Windows.Forms.Label();
            this.panelSystemNumer = new System.Windows.Forms.Panel();
            this.rbQr = new System.Windows.Forms.RadioButton();
            this.rbBarcode = new System.Windows.Forms.RadioButton();
            this.rbSystemNumer = new System.Windows.Forms.RadioButton();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.chkPrintRebates = new System.Windows.Forms.CheckBox();
            this.chkUniqueId = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.grpReceiptInfo.SuspendLayout();
            this.panel5.SuspendLayout();
            this.panelSystemNumer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpReceiptInfo
            // 
            this.grpReceiptInfo.Controls.Add(this.lblOnDeliveryPaymentCaption);
            this.grpReceiptInfo.Controls.Add(this.cbxOnDeliveryPaymentForms);
            this.grpReceiptInfo.Controls.Add(this.chkPrintNip);
            this.grpReceiptInfo.Controls.Add(this.panel5);
            this.grpReceiptInfo.Controls.Add(this.textBox2);
            this.grpReceiptInfo.Controls.Add(this.textBox1);
            this.grpReceiptInfo.Controls.Add(this.chkPrintRebates);
            this.grpReceiptInfo.Controls.Add(this.chkUniqueId);
            this.grpReceiptInfo.Location = new System.Drawing.Point(12, 12);
            this.grpReceiptInfo.Name = "grpReceiptInfo";
            this.grpReceiptInfo.Size = new System.Drawing.Size(416, 418);
            this.grpReceiptInfo.TabIndex = 2;
            this.grpReceiptInfo.TabStop = false;
            this.grpReceiptInfo.Tag = "InformacjeDrukowaneNaFiskalnychParagonachIFakturachVAT";
            this.grpReceiptInfo.Text = "Informacje drukowane na fiskalnych paragonach i fakturach VAT";
            // 
            // lblOnDeliveryPaymentCaption
            // 
            this.lblOnDeliveryPaymentCaption.BackColor = System.Drawing.SystemColors.Control;
            this.lblOnDeliveryPaymentCaption.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblOnDeliveryPaymentCaption.Location = new System.Drawing.Point(13, 223);
            this.lblOnDeliveryPaymentCaption.Multiline = true;
            this.lblOnDeliveryPaymentCaption.Name = "lblOnDeliveryPaymentCaption";
            this.lblOnDeliveryPaymentCaption.Size = new System.Drawing.Size(390, 39);
            this.lblOnDeliveryPaymentCaption.TabIndex = 13;
            this.lblOnDeliveryPaymentCaption.Tag = "DlaZamowienPlatnoscPrzyOdbiorzeDrukujNaParagonieJakoFormeZaplaty";
            this.lblOnDeliveryPaymentCaption.Text = "Dla zamówień \"Płatność przy odbiorze\" drukuj na paragonie jako formę zapłaty";
            // 
            // cbxOnDeliveryPaymentForms
            // 
            this.cbxOnDeliveryPaymentForms.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxOnDeliveryPaymentForms.FormattingEnabled = true;
            this.cbxOnDeliveryPaymentForms.Location = new System.Drawing.Point(13, 268);
            this.cbxOnDeliveryPaymentForms.Name = "cbxOnDeliveryPaymentForms";
            this.cbxOnDeliveryPaymentForms.Size = new System.Drawing.Size(390, 21);
            this.cbxOnDeliveryPaymentForms.TabIndex = 12;
            // 
            // chkPrintNip
            // 
            this.chkPrintNip.AutoSize = true;
            this.chkPrintNip.Location = new System.Drawing.Point(12, 182);
            this.chkPrintNip.Name = "chkPrintNip";
            this.chkPrintNip.Size = new System.Drawing.Size(89, 17);
            this.chkPrintNip.TabIndex = 11;
            this.chkPrintNip.Tag = "NIPNabywcy";
            this.chkPrintNip.Text = "NIP nabywcy";
            this.chkPrintNip.UseVisualStyleBackColor = true;
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.llblInfo);
            this.panel5.Controls.Add(this.panelSystemNumer);
            this.panel5.Location = new System.Drawing.Point(6, 290);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(396, 120);
            this.panel5.TabIndex = 9;
            // 
            // llblInfo
            // 
            this.llblInfo.AutoSize = true;
            this.llblInfo.Location = new System.Drawing.Point(3, 21);
            this.llblInfo.Name = "llblInfo";
            this.llblInfo.Size = new System.Drawing.Size(122, 13);
            this.llblInfo.TabIndex = 7;
            this.llblInfo.Tag = "NumerZamowieniaJako";
            this.llblInfo.Text = "Numer zamówienia jako:";
            // 
            // panelSystemNumer
            // 
            this.panelSystemNumer.Controls.Add(this.rbQr);
            this.panelSystemNumer.Controls.Add(this.rbBarcode);
            this.panelSystemNumer.Controls.Add(this.rbSystemNumer);
            this.panelSystemNumer.Location = new System.Drawing.Point(13, 45);
            this.panelSystemNumer.Name = "panelSystemNumer";
            this.panelSystemNumer.Size = new System.Drawing.Size(383, 71);
            this.panelSystemNumer.TabIndex = 8;
            // 
            // rbQr
            // 
            this.rbQr.AutoSize = true;
            this.rbQr.Dock = System.Windows.Forms.DockStyle.Top;
            this.rbQr.Location = new System.Drawing.Point(0, 46);
            this.rbQr.Name = "rbQr";
            this.rbQr.Padding = new System.Windows.Forms.Padding(3);
            this.rbQr.Size = new System.Drawing.Size(383, 23);
            this.rbQr.TabIndex = 2;
            this.rbQr.Tag = "kodQR";
            this.rbQr.Text = "kod QR";
            this.rbQr.UseVisualStyleBackColor = true;
            this.rbQr.CheckedChanged += new System.EventHandler(this.rbSystemNumer_CheckedChanged);
            // 
            // rbBarcode
            // 
            this.rbBarcode.AutoSize = true;
            this.rbBarcode.Dock = System.Windows.Forms.DockStyle.Top;
            this.rbBarcode.Location = new System.Drawing.Point(0, 23);
            this.rbBarcode.Name = "rbBarcode";
            this.rbBarcode.Padding = new System.Windows.Forms.Padding(3);
            this.rbBarcode.Size = new System.Drawing.Size(383, 23);
            this.rbBarcode.TabIndex = 1;
            this.rbBarcode.Tag = "kodKreskowy";
            this.rbBarcode.Text = "kod kreskowy";
            this.rbBarcode.UseVisualStyleBackColor = true;
            this.rbBarcode.CheckedChanged += new System.EventHandler(this.rbSystemNumer_CheckedChanged);
            // 
            // rbSystemNumer
            // 
            this.rbSystemNumer.AutoSize = true;
            this.rbSystemNumer.Checked = true;
            this.rbSystemNumer.Dock = System.Windows.Forms.DockStyle.Top;
            this.rbSystemNumer.Location = new System.Drawing.Point(0, 0);
            this.rbSystemNumer.Name = "rbSystemNumer";
            this.rbSystemNumer.Padding = new System.Windows.Forms.Padding(3);
            this.rbSystemNumer.Size = new System.Drawing.Size(383, 23);
            this.rbSystemNumer.TabIndex = 0;
            this.rbSystemNumer.TabStop = true;
            this.rbSystemNumer.Tag = "numer";
            this.rbSystemNumer.Text = "numer";
            this.rbSystemNumer.UseVisualStyleBackColor = true;
            this.rbSystemNumer.CheckedChanged += new System.EventHandler(this.rbSystemNumer_CheckedChanged);
            // 
            // textBox2
            // 
            this.textBox2.BackColor = System.Drawing.SystemColors.Control;
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Location = new System.Drawing.Point(31, 124);
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(372, 39);
            this.textBox2.TabIndex = 3;
            this.textBox2.Tag = "JesliWZamowieniuNaDanyTowarZostalZastosowanyUpustWzgledemCenyDetalicznejToNaPara" +
    "gonieFiskalnymBadxFakturzeVATZostanieWydrukowanaWartoscKwotowaUpustu";
            this.textBox2.Text = "Jeśli w zamówieniu na dany towar został zastosowany upust względem ceny detaliczn" +
    "ej, to na paragonie fiskalnym bądź fakturze VAT zostanie wydrukowana wartość kwo" +
    "towa upustu.";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Control;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(31, 51);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(371, 44);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = "Opcja ta pozwala na jednoznaczną identyfikację towaru, poprzez dodanie do nazwy I" +
    "D towaru z panelu GarveRel Shop";
            // 
            // chkPrintRebates
            // 
            this.chkPrintRebates.AutoSize = true;
            this.chkPrintRebates.Location = new System.Drawing.Point(11, 101);
            this.chkPrintRebates.Name = "chkPrintRebates";
            this.chkPrintRebates.Size = new System.Drawing.Size(100, 17);
            this.chkPrintRebates.TabIndex = 1;
            this.chkPrintRebates.Text = "Rabat kwotowy";
            this.chkPrintRebates.UseVisualStyleBackColor = true;
            // 
            // chkUniqueId
            // 
            this.chkUniqueId.AutoSize = true;
            this.chkUniqueId.Location = new System.Drawing.Point(11, 28);
            this.chkUniqueId.Name = "chkUniqueId";
            this.chkUniqueId.Size = new System.Drawing.Size(72, 17);
            this.chkUniqueId.TabIndex = 0;
            this.chkUniqueId.Tag = "IDTowaru";
            this.chkUniqueId.Text = "ID towaru";
            this.chkUniqueId.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSave);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 439);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(440, 27);
            this.panel1.TabIndex = 4;
            // 
            // btnSave
            // 
            this.btnSave.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSave.Location = new System.Drawing.Point(281, 0);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(149, 27);
            this.btnSave.TabIndex = 5;
            this.btnSave.Tag = "Zapisz";
            this.btnSave.Text = "Zapisz";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCancel.Location = new System.Drawing.Point(10, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(150, 27);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Tag = "Anuluj";
            this.btnCancel.Text = "Anuluj";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // panel3
            // 
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(10, 27);
            this.panel3.TabIndex = 8;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(430, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(10, 27);
            this.panel2.TabIndex = 7;
            // 
            // panel4
            // 
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(0, 466);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(440, 10);
            this.panel4.TabIndex = 5;
            // 
            // AdvancedPrinterSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(440, 476);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.grpReceiptInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "AdvancedPrinterSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Tag = "ZaawansowaneOpcjeDrukarki";
            this.Text = "Zaawansowane opcje drukarki";
            this.Load += new System.EventHandler(this.AdvancedPrinterSettingsForm_Load);
            this.Shown += new System.EventHandler(this.tmpAdvancedPrinter_Shown);
            this.grpReceiptInfo.ResumeLayout(false);
            this.grpReceiptInfo.PerformLayout();
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panelSystemNumer.ResumeLayout(false);
            this.panelSystemNumer.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
