/*
 * Request data in two layers, converted step by step into the fiscal printer model. Each
 * StringWrapper holds the raw text fields of a request. Its GetItem parses numbers with
 * ParseToDecimal, fills defaults and validates, producing the typed class of the same name here.
 * That class's own GetItem then copies the values into the matching Common type. Bad input
 * surfaces as exceptions rather than error codes, and PostResult renders an outcome in several
 * text forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using FENROREX.Fiskalizator.Common.FiscalPrinters;

namespace FENROREX.Fiskalizator.Common.Service
{
    public class HttpRequestParameters
    {
        public enum PostResultFormat
        {
            Normal,
            JSON,
            UrlGet
        }

        /// <summary>
        /// Tries the current culture, then with '.' replaced by ',', then with ',' replaced by '.'.
        /// This way "1.5" and "1,5" both parse whatever the locale. A null str throws from Replace.
        /// Group separators are not accepted, so "1,5" is never read as 15.
        /// </summary>
        public static double ParseToDouble(string str, bool MustBePositive)
        {
            double retVal = 0;

            if (!double.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out retVal)) // http://support.microsoft.com/kb/73339   (przy jezyku angielskim)
                if (!double.TryParse(str.Replace('.', ','), NumberStyles.Float, CultureInfo.CurrentCulture, out retVal))  // przy jezyku polskim
                    if (!double.TryParse(str.Replace(',', '.'), NumberStyles.Float, CultureInfo.CurrentCulture, out retVal))
                        throw new Exception("myParse: Can't Parse double");

            // The sign check runs after parsing, so "-0" passes as zero.
            if (MustBePositive && retVal < 0) throw new Exception("myParse: Number canot be negative");

            return retVal;

        }

        /// <summary>
        /// Makes the same three attempts as ParseToDouble. With a '.' culture, "12,50" fails first
        /// because NumberStyles.Float excludes group separators, is unchanged by the second
        /// replace, and parses to 12.50 once ',' becomes '.'. With a ',' culture, "12.50" succeeds
        /// on the second try. A null str fails the first TryParse and then throws
        /// NullReferenceException from Replace, not the "Can't Parse" exception.
        /// </summary>
        public static decimal ParseToDecimal(string str, bool MustBePositive)
        {
            decimal retVal = 0;

            // https://stackoverflow.com/questions/14919926/why-does-double-tryparse-return-false-when-its-handed-0-000074
            if (!decimal.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out retVal)) // http://support.microsoft.com/kb/73339   (przy jezyku angielskim)
                if (!decimal.TryParse(str.Replace('.', ','), NumberStyles.Float, CultureInfo.CurrentCulture, out retVal))  // przy jezyku polskim
                    if (!decimal.TryParse(str.Replace(',', '.'), NumberStyles.Float, CultureInfo.CurrentCulture, out retVal))
                        throw new Exception("myParse: Can't Parse decimal");

            if (MustBePositive &&
                retVal < 0) throw new Exception("myParse: Number canot be negative");

            return retVal;
        }

        /// <summary>
        /// Outcome of a handled request, rendered by one of the ToString forms.
        /// </summary>
        public class PostResult
        {

            public string ActionTaken            = "";
            public string ErrorMessage           = "";
            public string UniqueKey              = "Not implemented yet";
            public bool   Success;
            public int    ErrorCode;


            public PostResult()
            {

            }

            public PostResult(string pUniqueKey, string pActionTaken, bool pSuccess, int pErrorCode, string pErrorMessage)
            {
                ActionTaken = pActionTaken;
                ErrorMessage = pErrorMessage;
                Success = pSuccess;
                ErrorCode = pErrorCode;
            }

            /// <summary>
            /// URL-encodes each value into a query string. For example, ActionTaken "Print A",
            /// Success true, ErrorCode 0 and an empty message give
            /// "Action=Print+A&amp;Success=True&amp;ErrorCode=0&amp;ErrorMessage=". An empty or
            /// null ActionTaken is replaced by "None" on the object itself, so the change persists
            /// after the call.
            /// </summary>
            public string ToString()
            {
                if (ActionTaken == null || ActionTaken == "") ActionTaken = "None";
                return

                    String.Format("Action={0}&Success={1}&ErrorCode={2}&ErrorMessage={3}",
                        System.Web.HttpUtility.UrlEncode(ActionTaken),
                        System.Web.HttpUtility.UrlEncode(Success.ToString()),
                        System.Web.HttpUtility.UrlEncode(ErrorCode.ToString()),
                        System.Web.HttpUtility.UrlEncode(ErrorMessage)
                    )
                ;
            }

            /// <summary>
            /// Style 1 gives an HTML line-broken listing that includes UniqueKey. Style 2 gives the
            /// JSON of all public fields. Style 3 gives the same query shape as ToString() but
            /// without URL encoding or the "None" substitution. Any other style returns an empty
            /// string.
            /// </summary>
            public string ToString(int Style)
            {
                string res = "";

                switch (Style)
                {
                    case 1:
                        return String.Format("uniqueKey = {0} <br/> " +
                                             "ActionTaken = {1} <br/> " +
                                             "ErrorMessage = {2} <br/> " +
                                             "ErrorCode = {3}",
                            UniqueKey,
                            ActionTaken,
                            ErrorMessage,
                            ErrorCode
                        );

                    case 2:
                        return Newtonsoft.Json.JsonConvert.SerializeObject(this);

                    case 3:
                        res = String.Format("Action={0}&Success={1}&ErrorCode={2}&ErrorMessage={3}",
                            ActionTaken, Success.ToString(), ErrorCode.ToString(), ErrorMessage);
                        return res;

                    default: return res;
                }
            }
        }
        

        /// <summary>
        /// Two-step mapping: the StringWrapper's lower-case properties are copied into this class,
        /// and GetItem converts it, together with its parameters, into the Common type.
        /// </summary>
        public class MakeSoap
        {
            public string PrinterAddress { get; set; }
            public string SoapMethodName { get; set; }
            public SoapMethodParameters SoapMethodParameters { get; set; }

            public class StringWrapper
            {
                public string printerAddress { get; set; }
                public string soapMethodName { get; set; }
                public SoapMethodParameters soapMethodParameters { get; set; }

                public HttpRequestParameters.MakeSoap GetItem()
                {
                    var r = new HttpRequestParameters.MakeSoap();
                    r.PrinterAddress = this.printerAddress;
                    r.SoapMethodName = this.soapMethodName;
                    r.SoapMethodParameters = this.soapMethodParameters;
                    return r;
                }

            }

            public FENROREX.Fiskalizator.Common.MakeSoap GetItem()
            {
                var r = new FENROREX.Fiskalizator.Common.MakeSoap();
                r.PrinterAddress = this.PrinterAddress;
                r.SoapMethodName = this.SoapMethodName;
                // SoapMethodParameters must be set; a null value throws NullReferenceException
                // here.
                r.SoapMethodParameters = this.SoapMethodParameters.GetItem();

                return r;
            }
        }

        public class SoapMethodParameters
        {
            public string UniqueKey { get; set; }
            public List<string> pdfsBase64 { get; set; }

            public class StringWrapper
            {
                public string UniqueKey { get; set; }
                public List<string> pdfsBase64 { get; set; }

                public HttpRequestParameters.SoapMethodParameters GetItem()
                {
                    var r = new SoapMethodParameters();
                    r.UniqueKey = this.UniqueKey;
                    r.pdfsBase64 = this.pdfsBase64;
                    return r;
                }

            }

            public FENROREX.Fiskalizator.Common.SoapMethodParameters GetItem()
            {
                var r = new FENROREX.Fiskalizator.Common.SoapMethodParameters();
                r.UniqueKey = this.UniqueKey;
                // The list is assigned, not copied, so both objects share the same pdfsBase64
                // list.
                r.pdfsBase64 = this.pdfsBase64;

                return r;
            }
        }


        public class Receipt
        {
            public string ClientId;
            public string PaymentForm;
            public string PrinterCurrency;
            public decimal TotalGrossPrice;
            public decimal TotalGrossPriceInCurrency;
            public string SystemNumber { get; set; }
            public string CashierName { get; set; }
            public decimal TotalPaid { get; set; }
            public decimal TotalPaidInCurrency { get; set; }
            public ReceiptItem[] Items { get; set; }
            public string Currency { get; set; }
            public string OrderCurrency { get; set; }
            public string ExchangeRate { get; set; }
            public string FixedError { get; set; }
            public string purchaserNip { get; set; }
            public string PrinterMode { get; set; }
            public bool NoVatApplied { get; set; }

            /// <summary>
            /// Copies the parsed values into the Common receipt. PaymentForm is converted through
            /// JsonPaymentForms only when it parses as an integer, and either way a log line
            /// records the received value. A non-numeric form leaves PaymentType at the Common
            /// receipt's initial value.
            /// </summary>
            public FENROREX.Fiskalizator.Common.Receipt GetItem()
            {
                var R = new FENROREX.Fiskalizator.Common.Receipt();

                R.SystemNumber = this.SystemNumber;
                R.CashierName = this.CashierName;
                R.TotalPaid = this.TotalPaid;
                R.TotalPaidInCurrency = this.TotalPaidInCurrency;
                R.TotalGrossPrice = this.TotalGrossPrice;
                R.TotalGrossPriceInCurrency = this.TotalGrossPriceInCurrency;
                R.PrinterCurrency = this.PrinterCurrency;
                R.Currency = this.Currency;
                R.OrderCurrency = this.OrderCurrency;
                R.ExchangeRate = this.ExchangeRate;
                R.purchaserNip = this.purchaserNip;
                R.PrinterMode = this.PrinterMode;
                R.NoVatApplied = this.NoVatApplied;

                var aLogger = PaymentFormErrorsLoggerFactory.GetLogger();
                int paymentForm;
                if (Int32.TryParse(this.PaymentForm, out paymentForm))
                {
                    PaymentType formEnumVal = JsonPaymentForms.FromJson(paymentForm);
                    aLogger.LogFormat("Przysłany w Json kod formy płatności {0} skonwertowany do wartości {1}", paymentForm, formEnumVal);
                    R.PaymentType = formEnumVal;
                }
                else
                {
                    aLogger.LogFormat("W Json pochodzacym z panelu wykryto błędny kod formy płatności: {0}", this.PaymentForm);
                }
                
                // Items must not be null here, or Select throws ArgumentNullException. A receipt
                // built by StringWrapper.GetItem always has an array.
                R.Items = this.Items.Select(i => i.GetItem()).ToArray();

                return R;
            }

            public class StringWrapper
            {
                public string SystemNumber { get; set; }
                public string CashierName { get; set; }
                public string TotalPaid { get; set; }
                public string TotalPaidInCurrency { get; set; }
                public string Currency { get; set; }
                public string OrderCurrency { get; set; }
                public string ExchangeRate { get; set; }
                public string ClientId;
                public string FixedError;
                public string PaymentForm;
                public string PrinterCurrency;
                public string TotalGrossPrice;
                public string TotalGrossPriceInCurrency;
                public string purchaserNip { get; set; }
                public string PrinterMode { get; set; }
                public string NoVatApplied { get; set; }
                public ReceiptItem.StringWrapper[] Items { get; set; }

                /// <summary>
                /// Converts and validates a raw receipt. A receipt with no items throws before
                /// anything else is parsed, and a null Items array throws NullReferenceException.
                /// The four totals must parse as non-negative numbers. A missing purchaserNip
                /// becomes "", a missing OrderCurrency becomes "PLN" and a missing ExchangeRate
                /// becomes "1"; the rate stays a string and is not checked.
                /// </summary>
                public HttpRequestParameters.Receipt GetItem(string driverId = null)
                {
                    if (this.Items.Length == 0)
                    {
                        throw new Exception("Receipt contains no items");
                    }

                    var currentPrice = default(decimal);

                    var R = new HttpRequestParameters.Receipt();

                    R.SystemNumber = this.SystemNumber;
                    R.CashierName = this.CashierName;
                    R.TotalPaid = HttpRequestParameters.ParseToDecimal(this.TotalPaid, true);
                    R.TotalPaidInCurrency = HttpRequestParameters.ParseToDecimal(this.TotalPaidInCurrency, true);
                    R.Currency = this.Currency;
                    R.OrderCurrency = this.OrderCurrency;
                    R.FixedError = this.FixedError;
                    R.purchaserNip = this.purchaserNip;
                    R.PrinterMode = this.PrinterMode;
                    if (String.IsNullOrEmpty(R.purchaserNip))
                    {
                        R.purchaserNip = "";
                    }

                    if (String.IsNullOrEmpty(R.OrderCurrency))
                    {
                        R.OrderCurrency = "PLN";
                    }

                    R.ExchangeRate = this.ExchangeRate;

                    if (String.IsNullOrEmpty(R.ExchangeRate))
                    {
                        R.ExchangeRate = "1";
                    }

                    var l = new List<ReceiptItem>();

                    for (int i = 0; i < this.Items.Length; i++)
                    {
                        var item = this.Items[i].GetItem();
                        l.Add(item);
                        // The running total uses PriceGross, not the pre-discount price or the
                        // rebate: items 2 × 10.50 and 1 × 3.00 sum to 24.00.
                        currentPrice += item.PriceGross * item.Quantity;
                    }

                    R.Items = l.ToArray();
                    R.PaymentForm = this.PaymentForm;
                    R.TotalGrossPrice = HttpRequestParameters.ParseToDecimal(this.TotalGrossPrice, true);
                    R.TotalGrossPriceInCurrency = HttpRequestParameters.ParseToDecimal(this.TotalGrossPriceInCurrency, true);
                    R.PrinterCurrency = this.PrinterCurrency;

                    bool noVatApplied;
                    // Lenient parsing: null, or anything other than true/false in any letter case,
                    // leaves NoVatApplied false.
                    Boolean.TryParse(this.NoVatApplied, out noVatApplied);
                    R.NoVatApplied = noVatApplied;

                    // The sum must equal TotalGrossPrice exactly as decimals, so 24.00 matches
                    // "24" but not "23.99". The check is skipped only for the one driver id
                    // compared here, and TotalGrossPriceInCurrency is never compared.
                    if (currentPrice != R.TotalGrossPrice && !"NovitusFiscalPrinter".Equals(driverId))
                    {
                        throw new Exception("Sum of item prices it not equal to total price specified in receipt");
                    }

                    return R;
                }
            }
        }

        public class ReceiptItem
        {
            public string Name { get; set; }
            public decimal PriceGross { get; set; }
            public decimal Vat { get; set; }
            public bool   VatFree { get; set; }
            public decimal Quantity { get; set; }
            public string  QuantityUnit { get; set; }
            public string          PanelId { get; set; }
            public string          PanelSizeId { get; set; }
            public decimal         PriceGrossBeforeDiscount { get; set; }
            public bool            RebateApplied { get; set; }
            public decimal         RebateAmount { get; set; }
            public bool            bonus         { get; set; }

            public class StringWrapper
            {
                public string Name { get; set; }
                public string PriceGross { get; set; }
                public string Vat { get; set; }
                public string VatFree { get; set; }
                public string Quantity { get; set; }
                public string QuantityUnit { get; set; }

                public string PanelId { get; set; }
                public string PanelSizeId { get; set; }
                public string PriceGrossBeforeDiscount { get; set; }
                public string RebateApplied { get; set; }
                public string RebateAmount { get; set; }
                public string bonus { get; set; }

                /// <summary>
                /// Parses one raw line item. PriceGross, Vat, Quantity and RebateAmount must be
                /// non-negative, and PriceGrossBeforeDiscount defaults to PriceGross when absent.
                /// bonus is true only for the exact lower-case "y".
                /// </summary>
                public HttpRequestParameters.ReceiptItem GetItem()
                {
                    var R = new HttpRequestParameters.ReceiptItem();

                    R.Name = this.Name;
                    R.PriceGross = HttpRequestParameters.ParseToDecimal(this.PriceGross, true);
                    R.Vat = HttpRequestParameters.ParseToDecimal(this.Vat, true);
                    // Only an empty VatFree gets a default, and that default is written back to
                    // the wrapper. A null VatFree makes Boolean.Parse throw ArgumentNullException,
                    // and any text other than true/false throws FormatException.
                    if (this.VatFree == "") this.VatFree = "False";
                    R.VatFree = Boolean.Parse(this.VatFree);
                    R.Quantity = HttpRequestParameters.ParseToDecimal(this.Quantity, true);
                    R.QuantityUnit = string.IsNullOrEmpty(this.QuantityUnit) ? "szt." : this.QuantityUnit;
                    R.PanelId = this.PanelId;
                    R.PanelSizeId = this.PanelSizeId;
                    R.PriceGrossBeforeDiscount = R.PriceGross;
                    R.bonus = false;
                    if (this.bonus == "y")
                    {
                        R.bonus = true;
                    }
                    if (!String.IsNullOrEmpty(this.PriceGrossBeforeDiscount))
                    {
                        R.PriceGrossBeforeDiscount = ParseToDecimal(this.PriceGrossBeforeDiscount, false); //bywaja ujemne jak jest np. przecena
                    }

                    bool rebateApplied;
                    // Unlike VatFree, RebateApplied is parsed leniently: null or unrecognised text
                    // gives false.
                    Boolean.TryParse(this.RebateApplied, out rebateApplied);

                    R.RebateApplied = rebateApplied;
                    // Only null skips parsing; an empty RebateAmount reaches ParseToDecimal and
                    // throws.
                    if (this.RebateAmount != null)
                        R.RebateAmount = ParseToDecimal(this.RebateAmount, true);
                    
                    return R;
                }


            }

            /// <summary>
            /// Copies each of the twelve properties as is into the Common line item.
            /// </summary>
            public FENROREX.Fiskalizator.Common.ReceiptItem GetItem()
            {
                var Rr = new FENROREX.Fiskalizator.Common.ReceiptItem();

                Rr.Name = this.Name;
                Rr.PriceGross = this.PriceGross;
                Rr.Quantity = this.Quantity;
                Rr.Vat = this.Vat;
                Rr.VatFree = this.VatFree;
                Rr.PanelId = this.PanelId;
                Rr.PanelSizeId = this.PanelSizeId;
                Rr.PriceGrossBeforeDiscount = this.PriceGrossBeforeDiscount;
                Rr.bonus = this.bonus;
                Rr.RebateApplied = this.RebateApplied;
                Rr.RebateAmount = this.RebateAmount;
                Rr.QuantityUnit = this.QuantityUnit;

                return Rr;
            }
        }



    }
}
