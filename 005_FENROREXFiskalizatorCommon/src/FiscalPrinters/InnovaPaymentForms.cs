/*
 * Converts a PaymentType into the integer payment code and the upper-cased payment name used for
 * Innova printers. Cash on delivery is redirected to the type configured at construction. The code
 * lookup writes each conversion, including fallbacks, to the payment-form logger returned by
 * PaymentFormErrorsLoggerFactory.
 */
using System.Collections.Generic;

using AACE.Localization;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    public class InnovaPaymentForms : IPaymentTypeConverter
    {
        /// <summary>
        /// Numeric payment codes passed on to the printer. Several PaymentType values share the
        /// same code through GetMap.
        /// </summary>
        private const int Cash = 0;
        private const int Card = 1;
        private const int Check = 2;
        private const int Coupon = 3;
        private const int Other = 4;
        private const int Credit = 5;

        /// <summary>
        /// The code returned when a type has no map entry. It equals Other, so unknown types print
        /// like Other.
        /// </summary>
        private const int FallbackType = Other;
        private readonly PaymentType _onDeliveryPaymentType;

        public InnovaPaymentForms(PaymentType onDeliveryPaymentType)
        {
            _onDeliveryPaymentType = onDeliveryPaymentType;
        }


        public int ToInt(PaymentType paymentType)
        {
            // Cash-on-delivery is resolved to the configured type first, so the OnDelivery entry
            // in the map is only reached when the configured type is itself OnDelivery.
            if (paymentType == PaymentType.OnDelivery && _onDeliveryPaymentType != PaymentType.OnDelivery)
            {
                // For example, with Rates configured, OnDelivery returns ToInt(Rates), which is 5
                // (Credit).
                return ToInt(_onDeliveryPaymentType);
            }

            int result;
            var paymentMap = GetMap();
            // The factory returns a DummyLogger when payment-form logging is off, so these calls
            // then cost only the message translation.
            var logger = PaymentFormErrorsLoggerFactory.GetLogger();

            // Reached only for a PaymentType value that has no key in the map, such as an enum
            // value outside the listed members.
            if (!paymentMap.TryGetValue(paymentType, out result))
            {
                logger.LogFormat("InnovaPaymentFormsTypPlatnosciXSkonwertowanyDoXZBrakuAlternatywy".TranslateKey(), paymentType, FallbackType);

                return FallbackType;
            }

            logger.LogFormat("InnovaPaymentFormsTypPlatnosciXSkonwertowanyDoX".TranslateKey(), paymentType, result);

            return result;
        }

        /// <summary>
        /// Builds a new dictionary on every call. Rates shares the Credit code, and Saldo,
        /// Transfer, Various and OnDelivery share the Other code.
        /// </summary>
        private Dictionary<PaymentType, int> GetMap()
        {
            var result = new Dictionary<PaymentType, int>
             {
                 {PaymentType.Card, Card},
                 {PaymentType.Cash, Cash},
                 {PaymentType.Check, Check},
                 {PaymentType.Coupon, Coupon},
                 {PaymentType.Credit, Credit},
                 {PaymentType.Other, Other},
                 {PaymentType.Rates, Credit},
                 {PaymentType.Saldo, Other},
                 {PaymentType.Transfer, Other},
                 {PaymentType.Various, Other},
                 {PaymentType.OnDelivery, Other}
             };
            return result;
        }

        /// <summary>
        /// Names are upper-cased translations. Check gives an empty name, and Other or any unlisted
        /// type reaches the final "inna" return.
        /// </summary>
        public string ToPaymentName(PaymentType type)
        {
            switch (type)
            {
                case PaymentType.Cash:
                    return "Gotowka".TranslateKey().ToUpper();
                case PaymentType.Card:
                    return "platnicza".TranslateKey().ToUpper();
                case PaymentType.Check:
                    return "";
                case PaymentType.Coupon:
                    return "towarowy".TranslateKey().ToUpper();
                case PaymentType.Credit:
                    return "kupiecki".TranslateKey().ToUpper();
                case PaymentType.Rates:
                    return "ratalny".TranslateKey().ToUpper();
                case PaymentType.Transfer:
                    return "przelew".TranslateKey().ToUpper();
                case PaymentType.Saldo:
                    return "SaldoKlienta".TranslateKey().ToUpper();
                case PaymentType.Various:
                    return "rozne".TranslateKey().ToUpper();
                case PaymentType.OnDelivery:
                    switch (_onDeliveryPaymentType)
                    {
                        case PaymentType.Other:
                        case PaymentType.OnDelivery: return "zaPobraniem".TranslateKey().ToUpper();
                        default:
                            {
                                return ToPaymentName(_onDeliveryPaymentType);
                            }
                    }
            }
            return "inna".TranslateKey();
        }
    }
}
