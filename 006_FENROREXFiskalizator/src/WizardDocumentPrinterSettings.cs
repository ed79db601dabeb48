/*
 * Builds a setup page for the document printer: it lists the system printers, finds which of the
 * two PDF readers (ADOBE, FOXIT) has a path, and preselects both from Config. The user's picks are
 * kept in the printerName and readerType fields, which the radio-button and combo-box handlers and
 * the Select helpers all write. LoadSettingsFromPrinter copies a stored DocumentPrinterSettings
 * into the controls. Save writes the current choices into the first entry of a copy of
 * Config.DocumentPrintersSettings and stores that copy. The test-print button passes the same
 * fields to PrinterTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.PrinterServer;
using AACE.Localization;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Drawing.Printing;

namespace FENROREX.Fiskalizator
{
    public partial class WizardDocumentPrinterSettings : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Must be assigned before LoadSettingsFromPrinter is called, because that method reads it
        /// without a null check.
        /// </summary>
        public DocumentPrinterSettings Printer { get; internal set; }

        /// <summary>
        /// Used as the combo box DataSource, so list indexes and combo indexes match. LoadReaders
        /// reads its Count, which is why LoadPrinters runs first in the constructor.
        /// </summary>
        private List<string> printers;
        private string adobePath;
        private string foxitPath;
        private string printerPanelName = string.Empty;
        private string printerName;
        private ReaderType readerType;

        public WizardDocumentPrinterSettings()
        {
            // Mapped by PanelEnable, the items are added in the order "Nie", "Tak", so index 0
            // means false and index 1 means true. New pages default to true.
            InitializeComponent();
            Loc.Localize(this);

            LoadPrinters();
            LoadReaders();
            labelPrinterName.Text = "NazwaDrukarkiWPanelu".TranslateKey() + ":";
            labelPanelEnable.Text = "DostepnaDlaWydrukowWPanelu".TranslateKey() + ":";
            object[] comboPanelEnableItems = { "Nie".TranslateKey(), "Tak".TranslateKey() };
            comboPanelEnable.Items.AddRange(comboPanelEnableItems);
            comboPanelEnable.SelectedIndex = 1;
        }

        private void LoadPrinters()
        {
            // Binds the printer list to the combo box, then picks the configured printer or the
            // first one.
            printers = PrinterServerHelper.GetAllSystemPrinters();
            cmbPrinters.DataSource = printers;
            rbtnFoxit.Text = "Foxit Reader " + "zalecane".TranslateKey(); 
            linkFoxit.Text = "PobierzFoxitReaderWNajnowszejWersji".TranslateKey();
            linkAdobe.Text = "PobierzAdobeReaderWNajnowszejWersji".TranslateKey();
            SelectDefaultPrinter();
        }

        private void LoadReaders()
        {
            // An empty path means the reader was not found. Only readers with a path get their
            // radio button enabled, since both start disabled.
            adobePath = PrinterServerHelper.GetReaderPath(ReaderType.ADOBE);
            foxitPath = PrinterServerHelper.GetReaderPath(ReaderType.FOXIT);

            bool readersInstalled = false;

            if (adobePath != string.Empty)
            {
                rbtnAdobe.Enabled = true;
                readersInstalled = true;
            }

            if(foxitPath != string.Empty)
            {
                rbtnFoxit.Enabled = true;
                readersInstalled = true;
            }

            SelectDefaultReader();

            // The printer group and test button start disabled and are enabled only when at least
            // one reader path is non-empty and at least one printer exists.
            ShowPrinterNameSettings(readersInstalled == true && printers.Count > 0);
        }

        private void ShowPrinterNameSettings(bool show)
        {
            gbxShowPrinterNameSettings.Enabled = show;
            btnTestPrint.Enabled = show;
        }

        private void SelectDefaultPrinter()
        {
            // If Config names a printer that is not in the list, nothing is selected here and
            // printerName stays as the combo's own change handler set it.
            if (printers.Count > 0)
            {
                if (Config.PrinterServerPrinterName != string.Empty && Config.PrinterServerPrinterName != null)
                {
                    if (printers.Contains(Config.PrinterServerPrinterName))
                    {
                        printers.FindIndex(element => element == Config.PrinterServerPrinterName);
                        cmbPrinters.SelectedIndex = printers.FindIndex(element => element == Config.PrinterServerPrinterName);
                        printerName = Config.PrinterServerPrinterName;
                    }
                }
                else
                {
                    cmbPrinters.SelectedIndex = 0;
                    printerName = cmbPrinters.SelectedValue.ToString();
                }
            }
        }

        private void SelectDefaultReader()
        {
            // With AUTODETECT and both readers present, ADOBE is chosen because it is checked
            // first. With a configured reader whose path is empty, for example FOXIT configured
            // but only ADOBE found, no reader is selected.
            if (Config.PrinterServerReaderType == ReaderType.AUTODETECT)
            {
                if (adobePath != string.Empty) 
                {
                    SelectReader(ReaderType.ADOBE);
                }
                else if (foxitPath != string.Empty)
                {
                    SelectReader(ReaderType.FOXIT);
                }
            }
            else
            {
                if (Config.PrinterServerReaderType == ReaderType.ADOBE && adobePath != string.Empty)
                {
                    SelectReader(ReaderType.ADOBE);
                }
                else if (Config.PrinterServerReaderType == ReaderType.FOXIT && foxitPath != string.Empty)
                {
                    SelectReader(ReaderType.FOXIT);
                }                
            }
        }

        private void SelectReader(ReaderType type)
        {

            // Checking a radio button raises its CheckedChanged handler, which also sets
            // readerType. The assignment after the switch sets the field even for types with no
            // radio button.
            switch (type)
            {
                case ReaderType.ADOBE:
                    rbtnAdobe.Checked = true;
                    break;
                case ReaderType.FOXIT:
                    rbtnFoxit.Checked = true;
                    break;
            }
            readerType = type;
        }

        private void SelectPrinter(string printerName)
        {
            // A null or empty name selects the first printer, if there is one. A name not in the
            // list leaves the current selection unchanged.
            if (printerName != string.Empty && printerName != null)
            {
                if (printers.Contains(printerName))
                {
                    printers.FindIndex(element => element == printerName);
                    cmbPrinters.SelectedIndex = printers.FindIndex(element => element == printerName);
                    this.printerName = printerName;
                }
            }
            else if (cmbPrinters.Items.Count > 0)
            {
                cmbPrinters.SelectedIndex = 0;
                this.printerName = cmbPrinters.SelectedValue.ToString();
            }
        }

        /// <summary>
        /// Returns an empty string for any reader type other than ADOBE or FOXIT.
        /// </summary>
        private string GetSelectedReaderPath()
        {
            string readerPath = string.Empty;

            switch (readerType)
            {
                case ReaderType.ADOBE:
                    readerPath = adobePath;
                    break;
                case ReaderType.FOXIT:
                    readerPath = foxitPath;
                    break;
            }

            return readerPath;
        }

        public void LoadSettingsFromPrinter()
        {
            // Save stores the reader as ReaderType.ToString(), so Enum.Parse turns it back into
            // the same member. A name that is not a member makes Enum.Parse throw.
            if (!string.IsNullOrEmpty(Printer.PDFReader))
            {
                SelectReader((ReaderType)Enum.Parse(typeof(ReaderType), Printer.PDFReader));

            }

            SelectPrinter(Printer.PrinterName);
            this.PrinterPanelName = Printer.PrinterPanelName;
            this.PanelEnable = Printer.PanelEnable;
        }


        public bool PanelEnable
        {
            get
            {
                // Any index other than 0, including -1 for no selection, reads as true.
                return (comboPanelEnable.SelectedIndex == 0 ? false : true);
            }
            set
            {
                if (value)
                    comboPanelEnable.SelectedIndex = 1;
                else
                    comboPanelEnable.SelectedIndex = 0;
            }
        }
        public string PrinterPanelName
        {
            get
            {
                // Trimmed, so a name of only spaces reads as empty and Save replaces it with the
                // printer name.
                return this.textBoxPrinterPanelName.Text.Trim();
            }
            set
            {
                this.textBoxPrinterPanelName.Text = value;
            }
        }
        public string PrinterName
        {
            get { return printerName; }
        }
        public ReaderType ReaderType
        {
            get { return readerType; }
        }
        public string ReaderPath
        {
            get { return GetSelectedReaderPath(); }
        }

        public bool Save()
        {
            // Edits a deep copy and then calls SaveOnConfig on it, so Config is changed only
            // through that call. When entries already exist, only the first one is updated. Every
            // path returns true.
            DocumentPrinters printers = Config.DocumentPrintersSettings.DeepCopy();
            if (printers.Count() == 0)
            {
                DocumentPrinterSettings printer = DocumentPrinterSettings.CreateNew();
                printer.PanelEnable = PanelEnable;
                printer.PrinterName = this.PrinterName;
                printer.PanelEnable = PanelEnable;
                printer.SOAPListenerOn = true;
                printer.PrinterPanelName = this.PrinterPanelName;
                printer.PDFReader = this.ReaderType.ToString();
                printer.PDFReaderPath = this.ReaderPath;
                // A blank panel name falls back to the printer name. For example, with panel text
                // "  " and printer "HP1", the stored panel name becomes "HP1".
                if (String.IsNullOrEmpty(printer.PrinterPanelName?.Trim())) printer.PrinterPanelName = this.PrinterName;
                printers.Add(printer);
            }
            else
            {
                printers.First().PanelEnable = PanelEnable;
                printers.First().PrinterName = this.PrinterName;
                printers.First().PanelEnable = PanelEnable;
                printers.First().SOAPListenerOn = true;
                printers.First().PrinterPanelName = this.PrinterPanelName;
                printers.First().PDFReader = this.ReaderType.ToString();
                printers.First().PDFReaderPath = this.ReaderPath;
                if (String.IsNullOrEmpty(printers.First().PrinterPanelName?.Trim())) printers.First().PrinterPanelName = this.PrinterName;
            }
            printers.SaveOnConfig();

            return true;
        }

        private void rbtnAdobe_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked == true)
            {
                readerType = ReaderType.ADOBE;
            }
        }

        private void rbtnFoxit_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked == true)
            {
                readerType = ReaderType.FOXIT;
            }
        }

        private void cmbPrinters_SelectedValueChanged(object sender, EventArgs e)
        {
            // Keeps printerName in step with every selection change, including those made in code
            // by SelectDefaultPrinter and SelectPrinter.
            printerName = (sender as ComboBox).SelectedValue.ToString();
        }

        private void btnTestPrint_Click(object sender, EventArgs e)
        {
            PrinterTest printerTest = new PrinterTest();
            // Uses the same readerType, reader path and printerName that Save would store, so it
            // prints with the settings currently shown.
            printerTest.PrintTestPDF(readerType, GetSelectedReaderPath(), printerName);
        }

        private void linkAdobe_Click(object sender, EventArgs e)
        {
            // The Tag set on the link label holds the address, and Process.Start hands that string
            // to the shell to open.
            System.Diagnostics.Process.Start((sender as LinkLabel).Tag.ToString());
        }

        private void linkFoxit_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start((sender as LinkLabel).Tag.ToString());
        }
    }
}
