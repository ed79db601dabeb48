/*
 * Payment kinds, and Undefined comes first, so it is 0 and the default value.
 */
namespace FENROREX.Fiskalizator.Common
{
    public enum PaymentType
    {
        Undefined,
        Cash,
        Card,
        Check,
        Credit,
        Transfer,
        OnDelivery,
        Coupon,
        Various,
        Rates,
        Saldo,
        Other
    }
}
