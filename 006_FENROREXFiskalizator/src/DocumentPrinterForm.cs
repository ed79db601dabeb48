/*
 * Edits the first configured document printer through the settings wizard and links it to one
 * fiscal printer chosen from a combo box. The constructor loads the wizard and preselects the
 * fiscal printer whose COM port matches the stored one. Save logs the changes, lets the wizard
 * save, then copies the settings, writes the chosen fiscal printer's port, model and producer into
 * the copy and saves it to the configuration.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Helpers;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// The document printer: the settings wizard, and the fiscal printer that prints the receipts
    /// of orders sent to this document printer.
    /// </summary>
    public class DocumentPrinterForm : FiskalizatorForm
    {
        private System.ComponentModel.IContainer components = null;
        private WizardDocumentPrinterSettings wizard;
        private Label lblFiscalPrinter;
        private ComboBox cmbFiscalPrinter;
        private Button btnSave;
        private Button btnCancel;

        public DocumentPrinterForm()
        {
            InitializeComponent();
            Loc.Localize(this);
            this.Text = "UrzadzenieDlaWydrukow".TranslateKey();

            // Only the first configured document printer is edited; with none, the wizard keeps
            // its own defaults.
            var current = Config.DocumentPrintersSettings.FirstOrDefault();
            if (current != null)
            {
                wizard.Printer = current;
                wizard.LoadSettingsFromPrinter();
            }
            cmbFiscalPrinter.DataSource = DocumentPrintersDataSource.CreatePrintersDataSource().ToList();
            cmbFiscalPrinter.DisplayMember = "Value";
            cmbFiscalPrinter.ValueMember = "Key";
            // The fiscal printer is matched by the COM port stored on the document printer, not by
            // an ID; with no match or no document printer the combo falls back to the value "-1".
            var linked = current == null ? null : Config.PrintersSettings.FetchByCOMPort(current.FiscalPrinterPort);
            cmbFiscalPrinter.SelectedValue = linked != null ? linked.PrinterID : "-1";
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            var old = Config.DocumentPrintersSettings.FirstOrDefault();
            // The comparison reads the settings as they were before wizard.Save, so it must run
            // first.
            if (old != null)
                new SettingsComparer().DocumentMain(old, true, wizard.PanelEnable, wizard.PrinterPanelName, wizard.PrinterName, wizard.ReaderType.ToString(), wizard.ReaderPath);
            wizard.Save();

            // The copy is taken after wizard.Save, and only its first entry gets the fiscal
            // printer's port, model and producer; a selection matching no fiscal printer sets all
            // three to empty strings.
            var printers = Config.DocumentPrintersSettings.DeepCopy();
            var fiscal = Config.PrintersSettings.FirstOrDefault(p => p.PrinterID == (string)cmbFiscalPrinter.SelectedValue);
            var printer = printers.First();
            printer.FiscalPrinterPort = fiscal?.FiscalPrinterPort ?? "";
            printer.FiscalPrinterModel = fiscal?.FiscalPrinterModel ?? "";
            printer.FiscalPrinterProducer = fiscal?.FiscalPrinterProducer ?? "";
            printers.SaveOnConfig();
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

        /// <summary>
        /// Positions and the client size are derived from the wizard's bounds as they stand when
        /// these lines run.
        /// </summary>
        private void InitializeComponent()
        {
            this.wizard = new WizardDocumentPrinterSettings();
            this.lblFiscalPrinter = new Label();
            this.cmbFiscalPrinter = new ComboBox();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // wizard
            // 
            this.wizard.Location = new System.Drawing.Point(12, 12);
            this.wizard.Name = "wizard";
            this.wizard.TabIndex = 0;
            // 
            // lblFiscalPrinter
            // 
            this.lblFiscalPrinter.AutoSize = true;
            this.lblFiscalPrinter.Location = new System.Drawing.Point(12, this.wizard.Bottom + 12);
            this.lblFiscalPrinter.Name = "lblFiscalPrinter";
            this.lblFiscalPrinter.Tag = "DrukarkaFiskalna";
            this.lblFiscalPrinter.Text = "Drukarka fiskalna";
            // 
            // cmbFiscalPrinter
            // 
            this.cmbFiscalPrinter.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbFiscalPrinter.Location = new System.Drawing.Point(180, this.wizard.Bottom + 9);
            this.cmbFiscalPrinter.Name = "cmbFiscalPrinter";
            this.cmbFiscalPrinter.Size = new System.Drawing.Size(300, 21);
            this.cmbFiscalPrinter.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(this.wizard.Right - 220, this.wizard.Bottom + 45);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(105, 27);
            this.btnSave.TabIndex = 2;
            this.btnSave.Tag = "Zapisz";
            this.btnSave.Text = "Zapisz";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(this.wizard.Right - 110, this.wizard.Bottom + 45);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(105, 27);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Tag = "Anuluj";
            this.btnCancel.Text = "Anuluj";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // DocumentPrinterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(this.wizard.Right + 12, this.wizard.Bottom + 84);
            this.Controls.Add(this.wizard);
            this.Controls.Add(this.lblFiscalPrinter);
            this.Controls.Add(this.cmbFiscalPrinter);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DocumentPrinterForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
