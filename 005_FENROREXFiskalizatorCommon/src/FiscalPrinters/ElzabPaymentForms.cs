/*
 * Turns a PaymentType into the translated payment label used for Elzab printers. Cash on delivery
 * is resolved through the PaymentType given at construction, and each label comes from a
 * localization key through TranslateKey.
 */
using AACE.Localization;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    public class ElzabPaymentForms
    {
        /// <summary>
        /// The payment type chosen for cash-on-delivery orders. The OnDelivery branch of
        /// ToPaymentName reads it.
        /// </summary>
        private readonly PaymentType _onDeliveryPaymentType;
        private string paymentName;

        public ElzabPaymentForms(PaymentType onDeliveryPaymentType)
        {
            _onDeliveryPaymentType = onDeliveryPaymentType;
        }

        /// <summary>
        /// The getter derives the name from the configured on-delivery type rather than from the
        /// stored field. For example, Other or OnDelivery gives "zaPobraniem" and Card gives
        /// "karta".
        /// </summary>
        public string PaymentName
        {
            get { return ToPaymentName(_onDeliveryPaymentType); }
            set { paymentName = value; }
        }

        /// <summary>
        /// For example, with Card configured, OnDelivery resolves to ToPaymentName(Card), which is
        /// "karta". Unlisted enum values get the "inna" label.
        /// </summary>
        public string ToPaymentName(PaymentType type)
        {
            switch (type)
            {
                case PaymentType.Cash:
                    return "GotowkaS".TranslateKey();
                case PaymentType.Credit:
                    return "kredytKupiecki".TranslateKey();
                case PaymentType.Various:
                    return "rozne".TranslateKey();
                case PaymentType.Rates:
                    return "Raty".TranslateKey();
                case PaymentType.Saldo:
                    return "saldo".TranslateKey();
                case PaymentType.Other:
                    return "inna".TranslateKey();
                case PaymentType.OnDelivery:
                    // Other (or a configured OnDelivery) on delivery gets its own "cash on delivery"
                    // label. Any other type reuses that type's name.
                    switch (_onDeliveryPaymentType)
                    {
                        case PaymentType.Other:
                        case PaymentType.OnDelivery:
                            return "zaPobraniem".TranslateKey();
                        default:
                            return ToPaymentName(_onDeliveryPaymentType);
                    }
                case PaymentType.Transfer:
                    return "przelew".TranslateKey();
                case PaymentType.Card:
                    return "karta".TranslateKey();
                case PaymentType.Check:
                    return "czek".TranslateKey();
                case PaymentType.Coupon:
                    return "bon".TranslateKey();
                default:
                    return "inna".TranslateKey();
            }
        }

        /// <summary>
        /// Transfer, Saldo, OnDelivery, Check and unlisted types have no description and give an
        /// empty string.
        /// </summary>
        private string ToPaymentDescription(PaymentType type)
        {
            switch (type)
            {
                case PaymentType.Cash:
                    return "PlatnoscGotowka".TranslateKey();
                case PaymentType.Card:
                    return "PlatnoscKarta".TranslateKey();
                case PaymentType.Coupon:
                    return "PlatnoscBonem".TranslateKey();
                case PaymentType.Various:
                    return "rozne".TranslateKey();
                case PaymentType.Rates:
                    return "Raty".TranslateKey();
                case PaymentType.Other:
                    return "InnaPlatnosc".TranslateKey();
                case PaymentType.Credit:
                    return "KredytKupiecki".TranslateKey();
                default:
                    return string.Empty;
            }
        }
    }
}
