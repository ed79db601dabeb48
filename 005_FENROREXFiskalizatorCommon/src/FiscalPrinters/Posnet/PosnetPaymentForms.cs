/*
 * Converts the program's PaymentType values into Posnet numeric payment-form codes and localized
 * payment names. A type supplied to the constructor is used in place of OnDelivery, unless that
 * type is OnDelivery itself or, for the names, Other. ToInt falls back to code 6 for any type
 * without a mapping. The name methods return an empty string or the Other name for unmapped types.
 */
using System.Collections.Generic;
using AACE.Localization;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters.Posnet
{
    public class PosnetPaymentForms : IPaymentTypeConverter
    {
        /// <summary>
        /// Same value as Other, so types without a mapping are reported as Other.
        /// </summary>
        private const int FallbackType = 6;
        /// <summary>
        /// Read only when the requested type is PaymentType.OnDelivery.
        /// </summary>
        private readonly PaymentType _onDeliveryPaymentType;

        private const int Cash = 0;
        private const int Card = 2;
        private const int Check = 3;
        private const int Coupon = 4;
        private const int Credit = 5;
        private const int Other = 6;
        private const int Voucher = 7;
        private const int CustomerAccount = 8;

        /// <summary>
        /// An on-delivery type of OnDelivery itself is printed as Other.
        /// </summary>
        public PosnetPaymentForms(PaymentType onDeliveryPaymentType)
        {
            _onDeliveryPaymentType = onDeliveryPaymentType;
        }

        /// <summary>
        /// Example: with Card configured, OnDelivery recurses to Card and returns 2; with
        /// OnDelivery configured, it finds no map entry and returns 6. Transfer, Various and Rates
        /// also return 6.
        /// </summary>
        public int ToInt(PaymentType paymentType)
        {
            var map = GetMap();

            // Recurses at most once, because the substituted type is never OnDelivery.
            if (paymentType == PaymentType.OnDelivery && _onDeliveryPaymentType != PaymentType.OnDelivery)
                return ToInt(_onDeliveryPaymentType);

            if (!map.TryGetValue(paymentType, out var result))
                return FallbackType;

            return result;
        }

        /// <summary>
        /// Built anew on each call; a type missing here gets FallbackType.
        /// </summary>
        private Dictionary<PaymentType, int> GetMap()
        {
            var map = new Dictionary<PaymentType, int>
            {
                {PaymentType.Cash, Cash},
                {PaymentType.Card, Card},
                {PaymentType.Other, Other},
                {PaymentType.Coupon, Coupon},
                {PaymentType.Check, Check},
                {PaymentType.Credit, Credit},
                {PaymentType.Saldo, CustomerAccount}
            };

            return map;
        }

        /// <summary>
        /// Names only Credit, Transfer, Other and OnDelivery; every other type, including Cash and
        /// Card, yields an empty string.
        /// </summary>
        public string ToPaymentName(PaymentType type)
        {
            switch (type)
            {
               case PaymentType.Credit:
                   return "kupiecki".TranslateKey();
                case PaymentType.Transfer:
                   return "przelew".TranslateKey();
                case PaymentType.Other:
                   return "rozne".TranslateKey();
                case PaymentType.OnDelivery:
                {
                   var onDelivery = _onDeliveryPaymentType;

                    if (onDelivery == PaymentType.Other || onDelivery == PaymentType.OnDelivery)
                    {
                        return "zaPobraniem".TranslateKey();
                    }

                    // Example: with Card configured this returns an empty string from the default
                    // branch, while with Credit configured it returns the Credit name.
                    return ToPaymentName(onDelivery);
                }

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Covers more types than ToPaymentName and falls back to the same key as Other instead of
        /// an empty string.
        /// </summary>
        public string ToPaymentInvoiceName(PaymentType type)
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
                {
                    var onDelivery = _onDeliveryPaymentType;

                    if (onDelivery == PaymentType.Other || onDelivery == PaymentType.OnDelivery)
                    {
                        return "zaPobraniem".TranslateKey();
                    }

                    // Recurses once; with Card configured, OnDelivery gets the same name as Card.
                    return ToPaymentInvoiceName(onDelivery);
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
    }
}
