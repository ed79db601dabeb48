/*
 * Converts the integer payment-form codes found in JSON into PaymentType values. An input is first
 * matched against the private Code enum by its numeric value, and the matched code is then
 * switched onto the corresponding PaymentType. Any number that is not a declared Code value ends
 * as PaymentType.Undefined.
 */
using AACE;
using System;
using System.Linq;

namespace FENROREX.Fiskalizator.Common
{
    public static class JsonPaymentForms
    {
        enum Code
        {
            None = 0,
            Cash = 1,
            Card = 2,
            Credit = 3,
            Transfer = 4,
            OnDelivery = 5,
            Check = 6,
            Coupon = 7,
            Rates = 8,
            ClientSaldo = 9,
            Other = 64,
            Various = 128,
        }

        /// <summary>
        /// Scans every declared Code value for one whose integer equals the input. FirstOrDefault
        /// falls back to default(Code), which is None (0), so inputs such as 10 or -1 both yield
        /// None.
        /// </summary>
        static Code ToCode(int fromJson)
        {
            var code = Enum.GetValues(typeof(Code)).Cast<Code>()
                .FirstOrDefault(code1 => (int) code1 == fromJson);
            return code;
        }

        public static PaymentType FromJson(int number)
        {
            Code parsedcode = ToCode(number);

            switch (parsedcode)
            {
                case Code.Cash:
                    return PaymentType.Cash;

                case Code.Card:
                    return PaymentType.Card;

                case Code.Credit:
                    return PaymentType.Credit;

                case Code.Transfer:
                    return PaymentType.Transfer;

                case Code.OnDelivery:
                    return PaymentType.OnDelivery;

                case Code.Check:
                    return PaymentType.Check;

                case Code.Coupon:
                    return PaymentType.Coupon;

                case Code.Rates:
                    return PaymentType.Rates;

                case Code.ClientSaldo:
                    return PaymentType.Saldo;

                case Code.Other:
                    return PaymentType.Other;

                case Code.Various:
                    return PaymentType.Various;

                // None and unmatched inputs fall through to Undefined. For example, 64 maps to
                // Other, but 63 becomes None and so Undefined.
                case Code.None:
                default:
                    break;
            }

            return PaymentType.Undefined;
        }
    }
}
