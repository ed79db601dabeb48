/*
 * Declares a read-only view of one printer's settings and an enum naming individual settings. Each
 * PrinterSettingsTypes member carries a string through Utils.StringValue. Several of these strings
 * differ from the member name: PrinterPort is FiscalPrinterPort, ServicePort is HTTPServicePort,
 * HttpListener is HTTPListenerOn, and PrinterConnectionTypeType is PrinterConnectionType. Code
 * matching these strings must therefore read the attribute, because ToString() gives the member
 * name.
 */
using AACE;

namespace FENROREX.Fiskalizator.Common
{
    public interface IPrinterSettings
    {
        string PrinterID { get; }
        string PrinterPanelName { get; }
        string FiscalPrinterModel { get; }
        string FiscalPrinterProducer { get; }
        string FiscalPrinterPort { get; }
        bool ListenerOn { get; }
        /// <summary>
        /// Nullable, so an unset port is kept apart from any number.
        /// </summary>
        int? ServicePort { get; }
        bool PanelEnable { get; }
    }

    /// <summary>
    /// Member order fixes the numeric values, starting at PrinterPort = 0, so new members belong at
    /// the end, each with its own string attribute.
    /// </summary>
    public enum PrinterSettingsTypes
    {
        [Utils.StringValue("FiscalPrinterPort")]
        PrinterPort,
        [Utils.StringValue("HTTPServicePort")]
        ServicePort,
        [Utils.StringValue("FiscalPrinterProducer")]
        Producer,
        [Utils.StringValue("FiscalPrinterModel")]
        Model,
        [Utils.StringValue("PrinterPanelName")]
        PrinterPanelName,
        [Utils.StringValue("Currency")]
        Currency,
        [Utils.StringValue("NoVat")]
        NoVat,
        [Utils.StringValue("DefaultVat")]
        DefaultVat,
        [Utils.StringValue("CanPrintReceipt")]
        CanPrintReceipt,
        [Utils.StringValue("CanPrintInvoice")]
        CanPrintInvoice,
        [Utils.StringValue("FiscalPrinterDriver")]
        Driver,
        [Utils.StringValue("HTTPListenerOn")]
        HttpListener,
        [Utils.StringValue("IdentifyReceiptItems")]
        IdentifyReceiptItems,
        [Utils.StringValue("PrintRebates")]
        PrintRebates,
        [Utils.StringValue("PrintPurchasersNip")]
        PrintPurchasersNip,
        [Utils.StringValue("OnDeliveryPaymentType")]
        OnDeliveryPaymentType,
        [Utils.StringValue("PrintSystemNumberType")]
        PrintSystemNumberType,
        [Utils.StringValue("IsCertificateAttached")]
        IsCertificateAttached,
        [Utils.StringValue("PanelEnable")]
        PanelEnable,
        [Utils.StringValue("MaxBuyerDataLineNumber")]
        MaxBuyerDataLineNumber,
        [Utils.StringValue("MaxCharProductName")]
        MaxCharProductName,
        [Utils.StringValue("PrinterConnectionType")]
        PrinterConnectionTypeType,
        [Utils.StringValue("PrinterAddressIp")]
        PrinterAddressIp,
        [Utils.StringValue("PrinterNetworkPort")]
        PrinterNetworkPort
    }
}
