/*
 * Three document kinds: receipt, fiscal invoice and courier label, with Receipt as 0.
 */
namespace FENROREX.Fiskalizator.Common
{
    public enum PrinterDocumentTypes
    {
        Receipt,
        InvoiceFiscal,
        CourierLabel
    }
}
