/*
 * Loads the shop address, panel login, password and the read-only validation key from Config into
 * the text boxes. It shows fiscal and document printers together in one grid, and each button acts
 * on the selected row. Edit dialogs get a deep copy of the selected settings. On OK, SavePrinter
 * writes the whole fiscal printer list back and restarts the services. Test buttons call a fresh
 * HttpWorker and show its error code in a message box. A successful restore stops the services and
 * restarts the application.
 */
using System;
using System.Windows.Forms;
using AACE.Localization;
using AACE.WinForms;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Backup;
using FENROREX.Fiskalizator.Common.Helpers;
using FENROREX.Fiskalizator.Common.Service;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// The main window: the shop panel's login, this installation's access key, the printers and
    /// what can be done with the selected one, restoring settings and the listening switch.
    /// </summary>
    public class MainForm : FiskalizatorForm
    {
        /// <summary>
        /// Owns mnuRestore, which is created with this container, so Dispose releases the menu
        /// through it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private GroupBox grpPanel;
        private Label lblShop;
        private Label lblLogin;
        private Label lblPassword;
        private Label lblKey;
        private TextBox txtShop;
        private TextBox txtLogin;
        private TextBox txtPassword;
        private TextBox txtKey;
        private Button btnSavePanel;
        private DataGridView dgvPrinters;
        private FlowLayoutPanel pnlButtons;
        private Button btnAddPrinter;
        private Button btnEditPrinter;
        private Button btnVat;
        private Button btnAdvanced;
        private Button btnDocumentPrinter;
        private Button btnTestConnection;
        private Button btnTestReceipt;
        private Button btnTestInvoice;
        private Button btnDrawer;
        private Button btnTestPage;
        private Button btnRestore;
        /// <summary>
        /// Its items carry their RestoreHelper.ConfigType in MergeIndex and a translation key in
        /// Tag.
        /// </summary>
        private ContextMenuStrip mnuRestore;
        private CheckBox chkListening;

        public MainForm()
        {
            InitializeComponent();
            Loc.Localize(this);
            // The menu items get no Text in InitializeComponent, so their captions come only from
            // translating each item's Tag here; this must run after InitializeComponent has
            // created the items.
            foreach (ToolStripItem item in mnuRestore.Items)
                item.Text = item.Tag.ToString().TranslateKey();
            this.Text = Config.ApplicationTitle;
            txtShop.Text = Config.ShopName;
            txtLogin.Text = Config.PanelLogin;
            txtPassword.Text = Config.PanelPassword;
            txtKey.Text = Config.ValidationKey;
            // CheckedChanged is already wired at this point, so this assignment writes the same
            // value straight back to RequestsDispatcher.Listening.
            chkListening.Checked = RequestsDispatcher.Listening;
            RefreshPrinters();
        }

        public void RefreshPrinters()
        {
            dgvPrinters.RefreshDataSource(Config.PrintersSettings, Config.DocumentPrintersSettings);
        }

        /// <summary>
        /// Each binding makes the columns anew under the row views' Polish names, the first one again
        /// when the window is shown.
        /// </summary>
        private void dgvPrinters_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            dgvPrinters.Localize();
        }

        private PrinterSettings SelectedFiscalPrinter()
        {
            // The cast yields null when the selected row holds a document printer, so the
            // fiscal-only buttons do nothing on document rows.
            var row = dgvPrinters.IsRowSelected() ? dgvPrinters.CurrentlySelectedPrinter<PrinterAllRowView>() : null;
            return row == null ? null : row.Settings as PrinterSettings;
        }

        private DocumentPrinterSettings SelectedDocumentPrinter()
        {
            // The reverse of SelectedFiscalPrinter: a fiscal printer row gives null here.
            var row = dgvPrinters.IsRowSelected() ? dgvPrinters.CurrentlySelectedPrinter<PrinterAllRowView>() : null;
            return row == null ? null : row.Settings as DocumentPrinterSettings;
        }

        /// <summary>
        /// Stores the edited fiscal printer and restarts the services on the new ports.
        /// </summary>
        public static void SavePrinter(PrinterSettings printer)
        {
            // Update and Add act on the copy, not on Config.PrintersSettings itself, until
            // SaveOnConfig stores the result.
            var printers = Config.PrintersSettings.DeepCopy();
            // A printer whose ID is found replaces that entry. Any other printer, for example one
            // without an ID, is appended.
            if (printer.HasID && printers.ContainsByID(printer))
                printers.Update(printer);
            else
                printers.Add(printer);
            printers.SaveOnConfig();
            // Restart stops every listener and SOAP host and starts them again from config, so
            // ports changed in the dialog take effect.
            Services.Restart();
        }

        private void btnSavePanel_Click(object sender, EventArgs e)
        {
            // Called before Config is overwritten, so the comparer gets the new login and shop
            // while Config still holds the old ones.
            new SettingsComparer().PanelSettings(txtLogin.Text, txtShop.Text);
            Config.ShopName = txtShop.Text.Trim();
            Config.PanelLogin = txtLogin.Text.Trim();
            // Shop and login are trimmed, but the password is stored exactly as typed, spaces
            // included.
            Config.PanelPassword = txtPassword.Text;
            MsgBox.ShowBox(PanelHelper.ChceckPanelConnection(Config.PanelLogin, Config.PanelPassword, Config.ShopName), Config.ApplicationTitle);
        }

        private void btnAddPrinter_Click(object sender, EventArgs e)
        {
            using (var form = new FiscalPrinterForm(PrinterSettings.CreateNew()))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    SavePrinter(form.PrinterSettings);
            }
            // Refreshed whether the dialog was confirmed or cancelled.
            RefreshPrinters();
        }

        private void btnEditPrinter_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer == null)
                return;
            // The dialog edits a copy, so Cancel leaves the configured printer untouched.
            using (var form = new FiscalPrinterForm(printer.DeepCopy()))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    SavePrinter(form.PrinterSettings);
            }
            RefreshPrinters();
        }

        private void btnVat_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer == null)
                return;
            var edited = printer.DeepCopy();
            using (var form = new VatConfiguration(edited.VatRates, edited.FiscalPrinterModel))
            {
                // Cancel returns before anything is saved.
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                // The rates are read before the using block disposes the form.
                edited.VatRates = form.Rates;
            }
            SavePrinter(edited);
        }

        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer == null)
                return;
            using (var form = new AdvancedPrinterSettingsForm(printer.DeepCopy()))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    SavePrinter(form.PrinterSettings);
            }
        }

        private void btnDocumentPrinter_Click(object sender, EventArgs e)
        {
            using (var form = new DocumentPrinterForm())
            {
                // No settings are passed back here; confirming only restarts the services.
                if (form.ShowDialog(this) == DialogResult.OK)
                    Services.Restart();
            }
            RefreshPrinters();
        }

        private void ShowResult(IErrorCode result)
        {
            // Success shows "OK" as information. A failure shows code and message as an error,
            // e.g. code 5 with message "X" gives "5: X".
            MsgBox.ShowBox(result.Success ? "OK" : result.Code + ": " + result.ErrorMessage, Config.ApplicationTitle,
                result.Success ? MsgBox.MsgType.INFO : MsgBox.MsgType.ERROR);
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer != null)
                ShowResult(new HttpWorker(null).TestPrinterConnection(false, printer));
        }

        private void btnTestReceipt_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer != null)
                ShowResult(new HttpWorker(null).PrintTestReceipt(false, printer, '\0', 100, new Option(false, false, false, printer.Currency)));
        }

        private void btnTestInvoice_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer != null)
                ShowResult(new HttpWorker(null).PrintTestFiscalInvoice(false, printer, '\0', 100, new Option(false, false, false, printer.Currency)));
        }

        private void btnDrawer_Click(object sender, EventArgs e)
        {
            var printer = SelectedFiscalPrinter();
            if (printer != null)
                ShowResult(new HttpWorker(null).OpenDrawer(printer));
        }

        private void btnTestPage_Click(object sender, EventArgs e)
        {
            // Only document printer rows reach the test page call.
            var printer = SelectedDocumentPrinter();
            if (printer != null)
                ShowResult(new HttpWorker(null).PrintTestDocument(new MakePrintDocument { Printer = "http://" + Config.HTTPServiceIP + ":" + printer.SOAPServicePort }));
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            // Offsetting by the button's height opens the menu just under its lower left corner.
            mnuRestore.Show(btnRestore, 0, btnRestore.Height);
        }

        private void mnuRestore_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Closed first so the menu does not stay open while the restore runs.
            mnuRestore.Close();
            // MergeIndex is cast back to the ConfigType stored on the item in InitializeComponent.
            if (new RestoreHelper((RestoreHelper.ConfigType)e.ClickedItem.MergeIndex).RestoreWithClientInfo())
            {
                // The services are stopped before the restart so their ports are released for the
                // new process.
                Services.Stop();
                Application.Restart();
            }
        }

        private void chkListening_CheckedChanged(object sender, EventArgs e)
        {
            // Only the dispatcher's flag changes; the listeners and hosts opened by Services stay
            // open.
            RequestsDispatcher.Listening = chkListening.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only what was created with it, here mnuRestore.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each translatable control carries a key in Tag next to its Polish Text. The restore
        /// items get only a Tag and a MergeIndex, and their captions are set in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.grpPanel = new GroupBox();
            this.lblShop = new Label();
            this.lblLogin = new Label();
            this.lblPassword = new Label();
            this.lblKey = new Label();
            this.txtShop = new TextBox();
            this.txtLogin = new TextBox();
            this.txtPassword = new TextBox();
            this.txtKey = new TextBox();
            this.btnSavePanel = new Button();
            this.dgvPrinters = new DataGridView();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnAddPrinter = new Button();
            this.btnEditPrinter = new Button();
            this.btnVat = new Button();
            this.btnAdvanced = new Button();
            this.btnDocumentPrinter = new Button();
            this.btnTestConnection = new Button();
            this.btnTestReceipt = new Button();
            this.btnTestInvoice = new Button();
            this.btnDrawer = new Button();
            this.btnTestPage = new Button();
            this.btnRestore = new Button();
            this.mnuRestore = new ContextMenuStrip(this.components);
            this.chkListening = new CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgvPrinters)).BeginInit();
            this.grpPanel.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpPanel
            // 
            this.grpPanel.Controls.Add(this.lblShop);
            this.grpPanel.Controls.Add(this.txtShop);
            this.grpPanel.Controls.Add(this.lblLogin);
            this.grpPanel.Controls.Add(this.txtLogin);
            this.grpPanel.Controls.Add(this.lblPassword);
            this.grpPanel.Controls.Add(this.txtPassword);
            this.grpPanel.Controls.Add(this.btnSavePanel);
            this.grpPanel.Controls.Add(this.lblKey);
            this.grpPanel.Controls.Add(this.txtKey);
            this.grpPanel.Location = new System.Drawing.Point(12, 12);
            this.grpPanel.Name = "grpPanel";
            this.grpPanel.Size = new System.Drawing.Size(860, 110);
            this.grpPanel.TabIndex = 0;
            this.grpPanel.TabStop = false;
            this.grpPanel.Tag = "DaneDrukarkiWPanelu";
            this.grpPanel.Text = "Dane drukarki w panelu";
            // 
            // lblShop
            // 
            this.lblShop.Location = new System.Drawing.Point(10, 25);
            this.lblShop.Name = "lblShop";
            this.lblShop.Size = new System.Drawing.Size(130, 20);
            this.lblShop.Tag = "AdresSklepu";
            this.lblShop.Text = "Adres sklepu";
            // 
            // txtShop
            // 
            this.txtShop.Location = new System.Drawing.Point(145, 22);
            this.txtShop.Name = "txtShop";
            this.txtShop.Size = new System.Drawing.Size(250, 20);
            this.txtShop.TabIndex = 1;
            // 
            // lblLogin
            // 
            this.lblLogin.Location = new System.Drawing.Point(10, 50);
            this.lblLogin.Name = "lblLogin";
            this.lblLogin.Size = new System.Drawing.Size(130, 20);
            this.lblLogin.Tag = "LoginPanelu";
            this.lblLogin.Text = "Login panelu";
            // 
            // txtLogin
            // 
            this.txtLogin.Location = new System.Drawing.Point(145, 47);
            this.txtLogin.Name = "txtLogin";
            this.txtLogin.Size = new System.Drawing.Size(250, 20);
            this.txtLogin.TabIndex = 2;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(10, 75);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(130, 20);
            this.lblPassword.Tag = "HasloPanelu";
            this.lblPassword.Text = "Hasło panelu";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(145, 72);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(250, 20);
            this.txtPassword.TabIndex = 3;
            // 
            // btnSavePanel
            // 
            this.btnSavePanel.Location = new System.Drawing.Point(410, 70);
            this.btnSavePanel.Name = "btnSavePanel";
            this.btnSavePanel.Size = new System.Drawing.Size(130, 25);
            this.btnSavePanel.TabIndex = 4;
            this.btnSavePanel.Tag = "ZapiszZmiany";
            this.btnSavePanel.Text = "Zapisz zmiany";
            this.btnSavePanel.Click += new EventHandler(this.btnSavePanel_Click);
            // 
            // lblKey
            // 
            this.lblKey.Location = new System.Drawing.Point(560, 25);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(280, 20);
            this.lblKey.Tag = "KluczUwierzytelniajacy";
            this.lblKey.Text = "Klucz uwierzytelniający";
            // 
            // txtKey
            // 
            this.txtKey.Location = new System.Drawing.Point(560, 47);
            this.txtKey.Name = "txtKey";
            this.txtKey.ReadOnly = true;
            this.txtKey.Size = new System.Drawing.Size(280, 20);
            this.txtKey.TabIndex = 5;
            // 
            // dgvPrinters
            // 
            this.dgvPrinters.AllowUserToAddRows = false;
            this.dgvPrinters.AllowUserToDeleteRows = false;
            this.dgvPrinters.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvPrinters.Location = new System.Drawing.Point(12, 130);
            this.dgvPrinters.MultiSelect = false;
            this.dgvPrinters.Name = "dgvPrinters";
            this.dgvPrinters.ReadOnly = true;
            this.dgvPrinters.RowHeadersVisible = false;
            this.dgvPrinters.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvPrinters.Size = new System.Drawing.Size(860, 260);
            this.dgvPrinters.TabIndex = 6;
            this.dgvPrinters.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(this.dgvPrinters_DataBindingComplete);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnAddPrinter);
            this.pnlButtons.Controls.Add(this.btnEditPrinter);
            this.pnlButtons.Controls.Add(this.btnVat);
            this.pnlButtons.Controls.Add(this.btnAdvanced);
            this.pnlButtons.Controls.Add(this.btnDocumentPrinter);
            this.pnlButtons.Controls.Add(this.btnTestConnection);
            this.pnlButtons.Controls.Add(this.btnTestReceipt);
            this.pnlButtons.Controls.Add(this.btnTestInvoice);
            this.pnlButtons.Controls.Add(this.btnDrawer);
            this.pnlButtons.Controls.Add(this.btnTestPage);
            this.pnlButtons.Controls.Add(this.btnRestore);
            this.pnlButtons.Controls.Add(this.chkListening);
            this.pnlButtons.Location = new System.Drawing.Point(12, 398);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(860, 105);
            this.pnlButtons.TabIndex = 7;
            this.SetButton(this.btnAddPrinter, "btnAddPrinter", "DodajDrukarkeFiskalna", "Dodaj drukarkę fiskalną", this.btnAddPrinter_Click);
            this.SetButton(this.btnEditPrinter, "btnEditPrinter", "EdytujDrukarkeFiskalna", "Edytuj drukarkę fiskalną", this.btnEditPrinter_Click);
            this.SetButton(this.btnVat, "btnVat", "MapowanieStawekVAT", "Mapowanie stawek VAT", this.btnVat_Click);
            this.SetButton(this.btnAdvanced, "btnAdvanced", "ZaawansowaneOpcjeDrukarki", "Zaawansowane opcje drukarki", this.btnAdvanced_Click);
            this.SetButton(this.btnDocumentPrinter, "btnDocumentPrinter", "UrzadzenieDlaWydrukow", "Urządzenie dla wydruków", this.btnDocumentPrinter_Click);
            this.SetButton(this.btnTestConnection, "btnTestConnection", "TestPolaczenia", "Test połączenia", this.btnTestConnection_Click);
            this.SetButton(this.btnTestReceipt, "btnTestReceipt", "ParagonTestowy", "Paragon testowy", this.btnTestReceipt_Click);
            this.SetButton(this.btnTestInvoice, "btnTestInvoice", "FakturaTestowa", "Faktura testowa", this.btnTestInvoice_Click);
            this.SetButton(this.btnDrawer, "btnDrawer", "OtworzSzuflade", "Otwórz szufladę", this.btnDrawer_Click);
            this.SetButton(this.btnTestPage, "btnTestPage", "WydrukujStroneTestowa", "Wydrukuj stronę testową", this.btnTestPage_Click);
            this.SetButton(this.btnRestore, "btnRestore", "PrzywrocUstawienia", "Przywróć ustawienia", this.btnRestore_Click);
            // 
            // mnuRestore
            // 
            this.mnuRestore.Items.Add(new ToolStripMenuItem { Tag = "PrzywracanieKonfiguracjiProgramu", MergeIndex = (int)RestoreHelper.ConfigType.Program });
            this.mnuRestore.Items.Add(new ToolStripMenuItem { Tag = "PrzywracanieKonfiguracjiDrukarekFiskalnych", MergeIndex = (int)RestoreHelper.ConfigType.Printers });
            this.mnuRestore.Items.Add(new ToolStripMenuItem { Tag = "PrzywracanieKonfiguracjiDrukarekDokumentow", MergeIndex = (int)RestoreHelper.ConfigType.DocumentsPrinters });
            this.mnuRestore.Name = "mnuRestore";
            this.mnuRestore.ItemClicked += new ToolStripItemClickedEventHandler(this.mnuRestore_ItemClicked);
            // 
            // chkListening
            // 
            this.chkListening.AutoSize = true;
            this.chkListening.Name = "chkListening";
            this.chkListening.Margin = new Padding(10, 8, 3, 3);
            this.chkListening.Tag = "NasluchHttp";
            this.chkListening.Text = "Nasłuch HTTP";
            this.chkListening.CheckedChanged += new EventHandler(this.chkListening_CheckedChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(884, 515);
            this.Controls.Add(this.grpPanel);
            this.Controls.Add(this.dgvPrinters);
            this.Controls.Add(this.pnlButtons);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.dgvPrinters)).EndInit();
            this.grpPanel.ResumeLayout(false);
            this.grpPanel.PerformLayout();
            this.pnlButtons.ResumeLayout(false);
            this.pnlButtons.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Shared setup for the eleven buttons in the flow panel. Each gets the same 165×27 size,
        /// so they wrap in even rows, plus its name, Tag key, Polish text and click handler.
        /// </summary>
        private void SetButton(Button button, string name, string tag, string text, EventHandler click)
        {
            button.Name = name;
            button.Size = new System.Drawing.Size(165, 27);
            button.Tag = tag;
            button.Text = text;
            button.Click += click;
        }
    }
}
