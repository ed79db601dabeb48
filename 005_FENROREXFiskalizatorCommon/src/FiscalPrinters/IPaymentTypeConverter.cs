/*
 * Internal contract mapping a PaymentType value to an integer code.
 */
namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    internal interface IPaymentTypeConverter
    {
        int ToInt(PaymentType paymentType);
    }
}
