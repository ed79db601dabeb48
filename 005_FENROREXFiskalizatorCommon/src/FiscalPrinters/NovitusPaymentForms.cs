/*
 * Fills OICFPAmounts for Novitus printers. It adds a fixed "total" entry and one entry per payment
 * form, each built from a driver code, a name and a description. Cash on delivery is resolved
 * through the PaymentType given at construction. When the order and printer currencies differ, the
 * amount is added with the printer currency attached. Each payment conversion is written to the
 * payment-form logger.
 */
using System;
using System.Text;

using AACE.Localization;

using OICFiscalPrinterLib;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    public class NovitusPaymentForms
    {
        /// <summary>
        /// The driver code for cash. Cash is the only type whose amount comes from cashValue in
        /// SetPaymentForm.
        /// </summary>
        private static readonly int _ofpatCash = 0;

        // This default type should be mapped to the same value as ALL unknown types
        private static readonly PaymentType _fallbackType = PaymentType.Other;

        /// <summary>
        /// The total entry uses driver code 7. Being static, its translated texts are resolved
        /// once, when the type is first initialized.
        /// </summary>
        private static readonly DriverParameters _totalParameters = new DriverParameters(7, "Razem".TranslateKey(), "WartoscParagonu".TranslateKey());
        private readonly PaymentType _onDeliveryPaymentType;

        public NovitusPaymentForms(PaymentType onDeliveryPaymentType)
        {
            _onDeliveryPaymentType = onDeliveryPaymentType;
        }

        /// <summary>
        /// Adds the total to the given amounts object and returns that same instance.
        /// </summary>
        public OICFPAmounts SetTotal(OICFPAmounts amounts, decimal value, string orderCurrency, string printerCurrency)
        {
            Add(amounts, _totalParameters, value, orderCurrency, printerCurrency);

            return amounts;
        }

        /// <summary>
        /// Cash records cashValue and every other type records value. The entry is added to the
        /// passed-in amounts, which are returned for chaining.
        /// </summary>
        public OICFPAmounts SetPaymentForm(OICFPAmounts amounts, PaymentType paymentType, decimal value, decimal cashValue, string orderCurrency, string printerCurrency, string paymentName)
        {
            if (amounts == null)
            {
                throw new ArgumentNullException("amounts");
            }

            var driverParameters = CreateParameters(paymentType, paymentName);

            if (paymentType == PaymentType.Cash)
            {
                Add(amounts, driverParameters, cashValue, orderCurrency, printerCurrency);
            }
            else
            {
                Add(amounts, driverParameters, value, orderCurrency, printerCurrency);
            }

            return amounts;
        }

        /// <summary>
        /// A caller-supplied name replaces the default only for PaymentType.Other and only when it
        /// is non-empty. OnDelivery keeps its own name even when its configured type is Other.
        /// </summary>
        private DriverParameters CreateParameters(PaymentType type, string PaymentName)
        {
            var paymentCode = ToDriverCode(type);
            var name = ToPaymentName(type);
            if (type == PaymentType.Other&&!string.IsNullOrEmpty(PaymentName)) name = PaymentName;
            var description = ToPaymentDescription(type);

            DriverParameters result = new DriverParameters(paymentCode, name, description);

            var logger = PaymentFormErrorsLoggerFactory.GetLogger();
            // The result is logged through DriverParameters.ToString, in the form "ID: .. Name: ..
            // Text Info: ..".
            logger.LogFormat("Novitus." + "FormaPlatnosciXZostalaSkonwertowanaDoZestawuNastepujacychParametrowX".TranslateKey(), type, result);

            return result;
        }

        /// <summary>
        /// Only Cash (0), Card (1) and Other (14) have their own codes. Any other type falls back
        /// to Other's code, so Transfer gives 14. OnDelivery maps through the configured type, with
        /// OnDelivery itself treated as Other. For example, Card configured gives 1.
        /// </summary>
        private int ToDriverCode(PaymentType type)
        {
            switch (type)
            {
                case PaymentType.Cash:
                    {
                        return _ofpatCash;
                    }
                case PaymentType.Card:
                    {
                        return 1;
                    }
                case PaymentType.OnDelivery:
                    {
                        return ToDriverCode(_onDeliveryPaymentType == PaymentType.OnDelivery ? PaymentType.Other : _onDeliveryPaymentType);
                    }
                case PaymentType.Other:
                    {
                        return 14;
                    }
            }

            return ToDriverCode(_fallbackType);
        }

        /// <summary>
        /// Other is wrapped as " (inna)", with a leading space and parentheses. OnDelivery with
        /// Card configured resolves to "platnicza".
        /// </summary>
        public string ToPaymentName(PaymentType type)
        {
            switch (type)
            {
                case PaymentType.Cash:
                    return "Gotowka".TranslateKey();
                case PaymentType.Credit:
                    return "kredytKupiecki".TranslateKey();
                case PaymentType.Various:
                    return "rozne".TranslateKey();
                case PaymentType.Rates:
                    return "Raty".TranslateKey();
                case PaymentType.Saldo:
                    return "saldo".TranslateKey();
                case PaymentType.Other:
                    return " (" + "inna".TranslateKey() + ")";
                case PaymentType.OnDelivery:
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
                    return "platnicza".TranslateKey();
                case PaymentType.Check:
                    return "czek".TranslateKey();
                case PaymentType.Coupon:
                    return "bon".TranslateKey();
                default:
                    return "inna".TranslateKey();
            }
        }

        /// <summary>
        /// Types without a case, such as Transfer, Saldo, Check and OnDelivery, get an empty
        /// description.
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

        /// <summary>
        /// The currency strings are compared with ordinal, case-sensitive equality, so "PLN" and
        /// "pln" count as different and take the AddEx path with the printer currency.
        /// </summary>
        private OICFPAmounts Add(OICFPAmounts amounts, DriverParameters parameters, decimal value, string orderCurrency, string printerCurrency)
        {
            if (orderCurrency != printerCurrency)
            {
                amounts.AddEx(parameters.ID, parameters.Name, value, printerCurrency, parameters.TextInfo);
            }
            else
            {
                amounts.Add(parameters.ID, parameters.Name, value, parameters.TextInfo);
            }

            return amounts;
        }

        /// <summary>
        /// An immutable bundle of driver code, printed name and text info for one amounts entry,
        /// since the setters are private.
        /// </summary>
        internal class DriverParameters
        {
            internal DriverParameters(int id, string name, string textInfo)
            {
                ID = id;
                Name = name;
                TextInfo = textInfo;
            }

            internal int ID { get; private set; }

            internal string Name { get; private set; }

            internal string TextInfo { get; private set; }

            public override string ToString()
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("ID: ").Append(ID);
                builder.Append(" Name: ").Append(Name);
                builder.Append(" Text Info: ").Append(TextInfo);

                return builder.ToString();
            }
        }
    }
}
