/*
 * Converts PaymentType values to and from the short names used at the point of sale, and checks at
 * construction that the two conversions agree.
 */
using System;

namespace FENROREX.Fiskalizator.Common
{
    public class POSPaymentForms
    {
        public static readonly PaymentType Default = PaymentType.Cash;
        public POSPaymentForms()
        {
            AssertIntegrity();
        }

        /// <summary>
        /// Round-trips every PaymentType through ToString and FromString and throws
        /// NotSupportedException on the first mismatch. For example, Coupon goes to "bon" and back
        /// to Coupon, so adding a name in only one switch breaks construction.
        /// </summary>
        private void AssertIntegrity()
        {
            foreach (PaymentType item in Enum.GetValues(typeof(PaymentType)))
            {
                if (item != FromString(ToString(item)))
                {
                    throw new NotSupportedException(
                        String.Format("Invalid POSPaymentForms implementation - converting {0} to string and back to PaymentType changes the value to {1}", item, FromString(ToString(item)))
                    );
                }
            }
        }

        public PaymentType FromString(string str)
        {
            // Null or empty input yields Default, which is Cash.
            if(String.IsNullOrEmpty(str))
            {
                return POSPaymentForms.Default;
            }
            
            switch(str)
            {
                case "cash":
                    return PaymentType.Cash;
                case "card":
                    return PaymentType.Card;
                case "bon":
                    return PaymentType.Coupon;
                case "various":
                    return PaymentType.Various;
                case "raty":
                    return PaymentType.Rates;
                // Names other than the five special lowercase ones go to EnumParser, which is the
                // same enum member name that ToString produces for them.
                default:
                    return AACE.EnumParser<PaymentType>.Parse(str);
            }
        }
        
        public string ToString(PaymentType type)
        {
            switch(type)
            {
                case PaymentType.Cash:
                    return "cash";
                case PaymentType.Card:
                    return "card";
                case PaymentType.Coupon:
                    return "bon";
                case PaymentType.Various:
                    return "various";
                case PaymentType.Rates:
                    return "raty";
                default:
                    return type.ToString();
            }
        }
    }
}
