/*
 * Wraps printer settings for data binding: public properties become grid columns titled by their
 * DisplayName, and Browsable(false) members stay usable from code but get no column. The base
 * class holds the columns both printer kinds share. The two subclasses add typed access to their
 * concrete settings, and the document one adds the device name column. Every getter except Address
 * reads the settings live.
 */
using System.ComponentModel;
using FENROREX.Fiskalizator.Common;

namespace FENROREX.Fiskalizator
{
    /// <summary>
    /// A printer as a grid row: the public properties are the columns, the settings stay hidden.
    /// The address is where the panel reaches the printer's service on this computer.
    /// </summary>
    public class PrinterAllRowView
    {
        public PrinterAllRowView(IPrinterSettings printer, string httpService)
        {
            Settings = printer;
            Address = printer.ServicePort.HasValue ? string.Format("{0}://{1}:{2}", Config.SSL ? "https" : "http", httpService, printer.ServicePort) : "";
        }

        [Browsable(false)]
        public IPrinterSettings Settings { get; private set; }

        [Browsable(false)]
        public string PrinterID { get { return Settings.PrinterID; } }

        [DisplayName("Nazwa drukarki w panelu")]
        public string PanelName { get { return Settings.PrinterPanelName; } }

        [DisplayName("Producent drukarki")]
        public string Producer { get { return Settings.FiscalPrinterProducer; } }

        [DisplayName("Model drukarki")]
        public string Model { get { return Settings.FiscalPrinterModel; } }

        [DisplayName("Port drukarki")]
        public string Port { get { return Settings.FiscalPrinterPort; } }

        [DisplayName("Adres")]
        public string Address { get; private set; }

        [DisplayName("Nasłuch HTTP")]
        public bool Listening { get { return Settings.ListenerOn; } }

        [DisplayName("Dostępna dla wydruków w panelu")]
        public bool InPanel { get { return Settings.PanelEnable; } }
    }

    public class PrinterRowView : PrinterAllRowView
    {
        public PrinterRowView(PrinterSettings printer, string httpService) : base(printer, httpService)
        {
        }

        /// <summary>
        /// The constructor accepts only PrinterSettings, so this cast cannot fail.
        /// </summary>
        [Browsable(false)]
        public PrinterSettings PrinterSettings { get { return (PrinterSettings)Settings; } }

        [Browsable(false)]
        public bool COMPortConfigured { get { return PrinterSettings.COMPortConfigured; } }

        [Browsable(false)]
        public string DisplayName
        {
            // For example, "K1 (A B, COM3)". Trim removes only outer spaces, so an empty panel
            // name leaves "(A B, COM3)".
            get { return string.Format("{0} ({1} {2}, {3})", PanelName, Producer, Model, Port).Trim(); }
        }
    }

    public class DocumentPrinterRowView : PrinterAllRowView
    {
        public DocumentPrinterRowView(DocumentPrinterSettings printer, string httpService) : base(printer, httpService)
        {
        }

        /// <summary>
        /// The constructor accepts only DocumentPrinterSettings, so the cast always succeeds.
        /// </summary>
        [Browsable(false)]
        public DocumentPrinterSettings DocumentPrinterSettings { get { return (DocumentPrinterSettings)Settings; } }

        [DisplayName("Urządzenie dla wydruków")]
        public string PrinterName { get { return DocumentPrinterSettings.PrinterName; } }
    }
}
