/*
 * Edits VAT rate mappings for one printer model on a deep copy of the rates passed in, so the
 * caller's object stays unchanged. Shown loads the copy into the VatConfig grid. Save validates
 * the grid, passes old and new rates with the model to SettingsComparer, then replaces the copy
 * with the grid's rates for the caller to read through Rates.
 */
using System;
using System.Windows.Forms;
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Helpers;


namespace FENROREX.Fiskalizator
{
    public class VatConfiguration : FiskalizatorForm
    {
        private System.ComponentModel.IContainer components = null;
        private VatConfig vatControl;
		
        private VatRates _editedRates;
        private SettingsComparer _settingsComparer;
        private Button btnCancel;
        private Button btnSave;
        private string _printerModel;

        public VatConfiguration(VatRates editedRates, string printerModel)
        {
            if (editedRates == null)
            {
                throw new ArgumentNullException("editedRates");
            }

            _editedRates = editedRates.DeepCopy();

            InitializeComponent();
            AACE.Localization.Loc.Localize(this);
            this.Text = "MapowanieStawekVAT".TranslateKey();
            _printerModel = printerModel;

            _settingsComparer = new SettingsComparer();

            // A null model leaves the translated title alone; otherwise the model is appended
            // after a space.
            if (printerModel != null) this.Text = this.Text + " " + printerModel;
        }

        public VatRates Rates
        {
            get
            {
                return _editedRates;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // When validation fails the dialog stays open and no DialogResult is set.
            if (!vatControl.ValidateVatRates(true))
            {
            }
            else
            {
                // FromGrid is called twice, so the comparer and _editedRates get separate results
                // read from the same grid.
                _settingsComparer.PrinterVatRates(_editedRates, vatControl.FromGrid(), _printerModel);
                _editedRates = vatControl.FromGrid();
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void VatConfiguration_Shown(object sender, EventArgs e)
        {
            vatControl.LoadRates(_editedRates);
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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.vatControl = new FENROREX.Fiskalizator.VatConfig();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(211, 291);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 22);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Anuluj";
			this.btnCancel.Tag = "Anuluj";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(281, 291);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(88, 22);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Zapisz zmiany";
            this.btnSave.Tag = "ZapiszZmiany";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // vatControl
            // 
            this.vatControl.Location = new System.Drawing.Point(10, 11);
            this.vatControl.Name = "vatControl";
            this.vatControl.Size = new System.Drawing.Size(357, 301);
            this.vatControl.TabIndex = 0;
            // 
            // VatConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(381, 324);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.vatControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VatConfiguration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Mapowanie stawek VAT";
            this.Tag = "MapowanieStawekVAT";
            this.Shown += new System.EventHandler(this.VatConfiguration_Shown);
            this.ResumeLayout(false);

        }
    }
}
