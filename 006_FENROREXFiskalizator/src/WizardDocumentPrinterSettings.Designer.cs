namespace FENROREX.Fiskalizator
{
    partial class WizardDocumentPrinterSettings
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            this.gbxShowPrinterNameSettings = new System.Windows.Forms.GroupBox();
            this.cmbPrinters = new System.Windows.Forms.ComboBox();
            this.gbxShowPrinterName = new System.Windows.Forms.GroupBox();
            this.labelPanelEnable = new System.Windows.Forms.Label();
            this.comboPanelEnable = new System.Windows.Forms.ComboBox();
            this.textBoxPrinterPanelName = new System.Windows.Forms.TextBox();
            this.labelPrinterName = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.linkFoxit = new System.Windows.Forms.LinkLabel();
            this.rbtnFoxit = new System.Windows.Forms.RadioButton();
            this.linkAdobe = new System.Windows.Forms.LinkLabel();
            this.rbtnAdobe = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnTestPrint = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.gbxShowPrinterNameSettings.SuspendLayout();
            this.gbxShowPrinterName.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxShowPrinterNameSettings
            // 
            this.gbxShowPrinterNameSettings.Controls.Add(this.cmbPrinters);
            this.gbxShowPrinterNameSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxShowPrinterNameSettings.Enabled = false;
            this.gbxShowPrinterNameSettings.Location = new System.Drawing.Point(0, 138);
            this.gbxShowPrinterNameSettings.Name = "gbxShowPrinterNameSettings";
            this.gbxShowPrinterNameSettings.Size = new System.Drawing.Size(447, 70);
            this.gbxShowPrinterNameSettings.TabIndex = 71;
            this.gbxShowPrinterNameSettings.TabStop = false;
            this.gbxShowPrinterNameSettings.Tag = "UrzadzenieDlaWydrukow";
            this.gbxShowPrinterNameSettings.Text = "Urządzenie dla wydruków";
            // 
            // cmbPrinters
            // 
            this.cmbPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPrinters.FormattingEnabled = true;
            this.cmbPrinters.Location = new System.Drawing.Point(6, 27);
            this.cmbPrinters.Name = "cmbPrinters";
            this.cmbPrinters.Size = new System.Drawing.Size(435, 21);
            this.cmbPrinters.TabIndex = 25;
            this.cmbPrinters.SelectedValueChanged += new System.EventHandler(this.cmbPrinters_SelectedValueChanged);
            // 
            // gbxShowPrinterName
            // 
            this.gbxShowPrinterName.Controls.Add(this.labelPanelEnable);
            this.gbxShowPrinterName.Controls.Add(this.comboPanelEnable);
            this.gbxShowPrinterName.Controls.Add(this.textBoxPrinterPanelName);
            this.gbxShowPrinterName.Controls.Add(this.labelPrinterName);
            this.gbxShowPrinterName.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbxShowPrinterName.Location = new System.Drawing.Point(0, 208);
            this.gbxShowPrinterName.Name = "gbxShowPrinterName";
            this.gbxShowPrinterName.Size = new System.Drawing.Size(447, 91);
            this.gbxShowPrinterName.TabIndex = 72;
            this.gbxShowPrinterName.TabStop = false;
            this.gbxShowPrinterName.Tag = "DaneDrukarkiWPanelu";
            this.gbxShowPrinterName.Text = "Dane drukarki w panelu";
            // 
            // labelPanelEnable
            // 
            this.labelPanelEnable.AutoSize = true;
            this.labelPanelEnable.Location = new System.Drawing.Point(7, 54);
            this.labelPanelEnable.Name = "labelPanelEnable";
            this.labelPanelEnable.Size = new System.Drawing.Size(170, 13);
            this.labelPanelEnable.TabIndex = 86;
            this.labelPanelEnable.Tag = "";
            this.labelPanelEnable.Text = "Dostępna dla wydruków w panelu:";
            // 
            // comboPanelEnable
            // 
            this.comboPanelEnable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPanelEnable.FormattingEnabled = true;
            this.comboPanelEnable.Location = new System.Drawing.Point(180, 51);
            this.comboPanelEnable.Name = "comboPanelEnable";
            this.comboPanelEnable.Size = new System.Drawing.Size(97, 21);
            this.comboPanelEnable.TabIndex = 28;
            // 
            // textBoxPrinterPanelName
            // 
            this.textBoxPrinterPanelName.Location = new System.Drawing.Point(180, 25);
            this.textBoxPrinterPanelName.Name = "textBoxPrinterPanelName";
            this.textBoxPrinterPanelName.Size = new System.Drawing.Size(261, 20);
            this.textBoxPrinterPanelName.TabIndex = 26;
            // 
            // labelPrinterName
            // 
            this.labelPrinterName.AutoSize = true;
            this.labelPrinterName.Location = new System.Drawing.Point(7, 29);
            this.labelPrinterName.Name = "labelPrinterName";
            this.labelPrinterName.Size = new System.Drawing.Size(130, 13);
            this.labelPrinterName.TabIndex = 0;
            this.labelPrinterName.Tag = "";
            this.labelPrinterName.Text = "Nazwa drukarki w panelu:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.linkFoxit);
            this.groupBox2.Controls.Add(this.rbtnFoxit);
            this.groupBox2.Controls.Add(this.linkAdobe);
            this.groupBox2.Controls.Add(this.rbtnAdobe);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(447, 138);
            this.groupBox2.TabIndex = 70;
            this.groupBox2.TabStop = false;
            this.groupBox2.Tag = "WybierzProgramDoOdczytuPlikowPDFPrzedIchWydrukowaniem";
            this.groupBox2.Text = "Wybierz program do odczytu plików PDF przed ich wydrukowaniem";
            // 
            // linkFoxit
            // 
            this.linkFoxit.AutoSize = true;
            this.linkFoxit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.linkFoxit.Location = new System.Drawing.Point(48, 50);
            this.linkFoxit.Name = "linkFoxit";
            this.linkFoxit.Size = new System.Drawing.Size(203, 13);
            this.linkFoxit.TabIndex = 22;
            this.linkFoxit.TabStop = true;
            this.linkFoxit.Tag = "https://www.foxitsoftware.com/Secure_PDF_Reader/";
            this.linkFoxit.Text = "Pobierz Foxit Reader w najnowszej wersji.";
            this.linkFoxit.Click += new System.EventHandler(this.linkFoxit_Click);
            // 
            // rbtnFoxit
            // 
            this.rbtnFoxit.AutoSize = true;
            this.rbtnFoxit.Enabled = false;
            this.rbtnFoxit.Location = new System.Drawing.Point(30, 30);
            this.rbtnFoxit.Name = "rbtnFoxit";
            this.rbtnFoxit.Size = new System.Drawing.Size(137, 17);
            this.rbtnFoxit.TabIndex = 21;
            this.rbtnFoxit.TabStop = true;
            this.rbtnFoxit.Text = "Foxit Reader (zalecane)";
            this.rbtnFoxit.UseVisualStyleBackColor = true;
            this.rbtnFoxit.CheckedChanged += new System.EventHandler(this.rbtnFoxit_CheckedChanged);
            // 
            // linkAdobe
            // 
            this.linkAdobe.AutoSize = true;
            this.linkAdobe.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.linkAdobe.Location = new System.Drawing.Point(48, 101);
            this.linkAdobe.Name = "linkAdobe";
            this.linkAdobe.Size = new System.Drawing.Size(212, 13);
            this.linkAdobe.TabIndex = 24;
            this.linkAdobe.TabStop = true;
            this.linkAdobe.Tag = "https://get.adobe.com/pl/reader/";
            this.linkAdobe.Text = "Pobierz Adobe Reader w najnowszej wersji.";
            this.linkAdobe.Click += new System.EventHandler(this.linkAdobe_Click);
            // 
            // rbtnAdobe
            // 
            this.rbtnAdobe.AutoSize = true;
            this.rbtnAdobe.Enabled = false;
            this.rbtnAdobe.Location = new System.Drawing.Point(30, 81);
            this.rbtnAdobe.Name = "rbtnAdobe";
            this.rbtnAdobe.Size = new System.Drawing.Size(94, 17);
            this.rbtnAdobe.TabIndex = 23;
            this.rbtnAdobe.TabStop = true;
            this.rbtnAdobe.Tag = "Adobe Reader";
            this.rbtnAdobe.Text = "Adobe Reader";
            this.rbtnAdobe.UseVisualStyleBackColor = true;
            this.rbtnAdobe.CheckedChanged += new System.EventHandler(this.rbtnAdobe_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 299);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(447, 10);
            this.panel1.TabIndex = 76;
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.SystemColors.Control;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBox1.ForeColor = System.Drawing.Color.Red;
            this.textBox1.Location = new System.Drawing.Point(0, 309);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(447, 40);
            this.textBox1.TabIndex = 77;
            this.textBox1.Tag = "DoRealizacjiWydrukowWymaganeJestZainstalowanieJednejZAplikacjiAdobeReaderLubFoxitReader";
            this.textBox1.Text = "Do realizacji wydruków wymagane jest zainstalowanie jednej z aplikacji: Adobe Reader lub Foxit Reader.";
            this.textBox1.Visible = false;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnTestPrint);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 349);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(447, 23);
            this.panel2.TabIndex = 78;
            // 
            // btnTestPrint
            // 
            this.btnTestPrint.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnTestPrint.Enabled = false;
            this.btnTestPrint.Location = new System.Drawing.Point(0, 0);
            this.btnTestPrint.Name = "btnTestPrint";
            this.btnTestPrint.Size = new System.Drawing.Size(150, 23);
            this.btnTestPrint.TabIndex = 29;
            this.btnTestPrint.Tag = "WydrukujStroneTestowa";
            this.btnTestPrint.Text = "Wydrukuj stronę testową";
            this.btnTestPrint.UseVisualStyleBackColor = true;
            this.btnTestPrint.Click += new System.EventHandler(this.btnTestPrint_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // WizardDocumentPrinterSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbxShowPrinterName);
            this.Controls.Add(this.gbxShowPrinterNameSettings);
            this.Controls.Add(this.groupBox2);
            this.Name = "WizardDocumentPrinterSettings";
            this.Size = new System.Drawing.Size(447, 393);
            this.gbxShowPrinterNameSettings.ResumeLayout(false);
            this.gbxShowPrinterName.ResumeLayout(false);
            this.gbxShowPrinterName.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gbxShowPrinterNameSettings;
        public System.Windows.Forms.ComboBox cmbPrinters;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.LinkLabel linkAdobe;
        private System.Windows.Forms.RadioButton rbtnAdobe;
        private System.Windows.Forms.RadioButton rbtnFoxit;
        private System.Windows.Forms.LinkLabel linkFoxit;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnTestPrint;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.GroupBox gbxShowPrinterName;
        private System.Windows.Forms.TextBox textBoxPrinterPanelName;
        private System.Windows.Forms.Label labelPrinterName;
        private System.Windows.Forms.Label labelPanelEnable;
        public System.Windows.Forms.ComboBox comboPanelEnable;
    }
}
