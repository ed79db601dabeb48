/*
 * Maps PaymentType to the payment code and name passed to the Thermal printer library. Cash on
 * delivery is resolved through the PaymentType given at construction, and ThermalAPIWrapper uses
 * both mappings when it adds a payment form.
 */
using AACE.Localization;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    public class ThermalPaymentForms : IPaymentTypeConverter
    {
        /// <summary>
        /// Payment codes sent to the printer. There is no separate cash code.
        /// </summary>
        private const int Card = 1;
        private const int Check = 2;
        private const int Coupon = 3;
        private const int Other = 4;

        private const int FallBackType = 4;
        private readonly PaymentType _onDeliveryPaymentType;

        public ThermalPaymentForms(PaymentType onDeliveryPaymentType)
        {
            _onDeliveryPaymentType = onDeliveryPaymentType;
        }

        /// <summary>
        /// Cash and every non-card type except Check and Coupon map to 4. OnDelivery follows the
        /// configured type, with OnDelivery itself giving 4. For example, Card configured gives 1.
        /// </summary>
        public int ToInt(PaymentType paymentType)
        {
            switch (paymentType)
            {
                case PaymentType.Cash:
                    return Other;
                case PaymentType.Card:
                    return Card;
                case PaymentType.Check:
                    return Check;
                case PaymentType.Coupon:
                    return Coupon;
                case PaymentType.Credit:
                case PaymentType.Transfer:
                case PaymentType.Various:
                case PaymentType.Rates:
                case PaymentType.Saldo:
                case PaymentType.Other:
                    return Other;
                case PaymentType.OnDelivery:
                    return _onDeliveryPaymentType == PaymentType.OnDelivery ? Other : ToInt(_onDeliveryPaymentType);
            }
            return Other;
        }

        /// <summary>
        /// Card, Check, Coupon, Other and unlisted types get an empty name. That also applies
        /// through OnDelivery, so Card configured yields an empty string.
        /// </summary>
        public string ToPaymentName(PaymentType type)
        {
            switch (type)
            {
                case PaymentType.Cash:
                    return "GotowkaS".TranslateKey();
                case PaymentType.Transfer:
                    return "przelew".TranslateKey();
                case PaymentType.Rates:
                    return "raty".TranslateKey();
                case PaymentType.Credit:
                    return "kredytKupiecki".TranslateKey();
                case PaymentType.Saldo:
                    return "saldoKlienta".TranslateKey();
                case PaymentType.OnDelivery:
                    switch (_onDeliveryPaymentType)
                    {
                        case PaymentType.Other:
                        case PaymentType.OnDelivery:
                            return "zaPobraniem".TranslateKey();
                        default:
                            return ToPaymentName(_onDeliveryPaymentType);
                    }
                default:
                    return string.Empty;
            }
        }
    }
}
