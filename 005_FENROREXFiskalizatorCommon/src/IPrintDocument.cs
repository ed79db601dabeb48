/*
 * Shared shape of printable sales documents: payment type and amount paid, items, gross total, and
 * four currency fields, with the exchange rate held as a string.
 */
namespace FENROREX.Fiskalizator.Common
{
    public interface IPrintDocument
    {
        PaymentType PaymentType { get; set; }
        decimal TotalPaid { get; set; }

        ReceiptItem[] Items { get; set; }

        string ExchangeRate { get; set; }
        string OrderCurrency { get; set; }
        string Currency { get; set; }
        string PrinterCurrency { get; set; }

        decimal TotalGrossPrice { get; set; }
    }
}
