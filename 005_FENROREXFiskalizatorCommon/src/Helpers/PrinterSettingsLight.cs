/*
 * Carries printer settings entered by the user so SettingsComparer can compare them against stored
 * PrinterSettings. The model, producer and port properties are matched against the
 * FiscalPrinter-prefixed properties there.
 */
namespace FENROREX.Fiskalizator.Common.Helpers
{
    public class PrinterSettingsLight
    {
        public bool ListenerOn { get; set; }
        public bool PanelEnable { get; set; }
        public string PrinterModel { get; set; }
        public bool CanPrintInvoice { get; set; }
        public bool CanPrintReceipt { get; set; }
        public int MaxBuyerDataLineNumber { get; set; }
        public int MaxCharProductName { get; set; }
        public string Currency { get; set; }
        public string DefaultVat { get; set; }
        public bool NoVat { get; set; }
        public string PrinterPanelName { get; set; }
        public string PrinterProducer { get; set; }
        public string PrinterPort { get; set; }
    }
}
