namespace FENROREX.Fiskalizator.Common
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using FENROREX.Fiskalizator.Common.Service;
    using Newtonsoft.Json;

    /// <summary>
    /// The business receipt a fiscal printer prints.
    /// </summary>
    [DataContract(Namespace = Namespaces.v1)]
    public class Receipt : IPrintDocument
    {
        private ReceiptItem[] items;

        [DataMember] public string SystemNumber { get; set; }
        [DataMember] public string CashierName { get; set; }
        [DataMember] public decimal TotalPaid { get; set; }
        [DataMember] public decimal TotalPaidInCurrency { get; set; }
        [DataMember] public decimal TotalGrossPrice { get; set; }
        [DataMember] public decimal TotalGrossPriceInCurrency { get; set; }
        [DataMember] public string Currency { get; set; }
        [DataMember] public string OrderCurrency { get; set; }
        [DataMember] public string PrinterCurrency { get; set; }
        [DataMember] public string ExchangeRate { get; set; }
        [DataMember] public string purchaserNip { get; set; }
        [DataMember] public string PrinterMode { get; set; }
        [DataMember] public bool NoVatApplied { get; set; }

        /// <summary>
        /// VAT printed as zero (reverse charge).
        /// </summary>
        [DataMember] public bool AsZero { get; set; }

        /// <summary>
        /// The panel's payment code (a number) or the name of an "other" payment.
        /// </summary>
        [DataMember] public string PaymentForm { get; set; }

        [DataMember] public PaymentType PaymentType { get; set; }

        /// <summary>
        /// Setting the items makes this receipt their parent.
        /// </summary>
        [DataMember]
        public ReceiptItem[] Items
        {
            get { return items; }
            set
            {
                items = value;
                if (items != null)
                    foreach (var item in items.Where(i => i != null))
                        item.Parent = this;
            }
        }

        /// <summary>
        /// An undefined payment type is taken from the numeric PaymentForm, else it is cash.
        /// </summary>
        public void ResetPaymentType()
        {
            if (PaymentType == PaymentType.Undefined && int.TryParse(PaymentForm, out int code))
                PaymentType = JsonPaymentForms.FromJson(code);
            if (PaymentType == PaymentType.Undefined)
                PaymentType = POSPaymentForms.Default;
        }

        public static Receipt FromJson(string json, out ErrorCode result)
        {
            return FromJson(json, out result, null);
        }

        /// <summary>
        /// Decodes a receipt sent as JSON, as JSON in double quotes or as Base64 of JSON. 107: no
        /// message, 105: not JSON, 108: not a valid receipt (no items, a bad number, or item sums
        /// that differ from the total, which the Novitus driver allows).
        /// </summary>
        public static Receipt FromJson(string json, out ErrorCode result, string driverId)
        {
            if (json == null || json.Length < 8)
            {
                result = ErrorLogger.AndLog(new ErrorCode(107, "Incorrect JSON Message: \"" + (json ?? "null") + "\""));
                return null;
            }

            json = json.Trim();
            if (json.StartsWith("\"") && json.EndsWith("\""))
                json = json.Substring(1, json.Length - 2);

            HttpRequestParameters.Receipt.StringWrapper wrapper;
            try
            {
                if (!json.StartsWith("{"))
                    json = Encoding.UTF8.GetString(Convert.FromBase64String(json));
                wrapper = JsonConvert.DeserializeObject<HttpRequestParameters.Receipt.StringWrapper>(json);
                if (wrapper == null)
                    throw new JsonException("Empty receipt");
            }
            catch (Exception ex)
            {
                result = ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON", ex));
                return null;
            }

            try
            {
                Receipt receipt = wrapper.GetItem(driverId).GetItem();
                result = ErrorCode.None;
                return receipt;
            }
            catch (Exception ex)
            {
                result = ErrorLogger.AndLog(new ErrorCode(108, "Error while parsing JSON receipt.", ex));
                return null;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder()
                .Append("SystemNumber: ").Append(SystemNumber).Append("; ")
                .Append("PaymentType: ").Append(PaymentType).Append("; ")
                .Append("TotalGrossPrice: ").Append(TotalGrossPrice).Append("; ")
                .Append("TotalPaid: ").Append(TotalPaid).Append("; ")
                .Append("Currency: ").Append(Currency).Append("; ")
                .Append("NIP: ").AppendLine(purchaserNip);
            if (Items != null)
                foreach (var item in Items)
                    sb.Append(item);
            return sb.ToString();
        }
    }
}
