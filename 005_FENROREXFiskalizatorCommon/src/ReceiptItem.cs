/*
 * Defines one receipt line as a data contract: name, gross price, VAT, quantity, and the rebate
 * and no-VAT markers. It also holds a back-reference to its Receipt, which data contract, XML and
 * JSON serialization all skip. PriceGrossBeforeDiscount reads through to PriceGross until a
 * positive pre-discount price is set. ReceiptItemBox builds an item from a parameter list, with
 * the pre-discount price equal to the gross price.
 */
namespace FENROREX.Fiskalizator.Common
{
    using System;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.Serialization;
    using FENROREX.Fiskalizator.Common.Service;
    using FENROREX.Fiskalizator.Common.Json;
    using Newtonsoft.Json;

    [DataContract(Namespace = Namespaces.v1)]
    public class ReceiptItem
    {
        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public Decimal PriceGross { get; set; }

        [DataMember]
        public Decimal Vat { get; set; }

        [DataMember]
        public Boolean VatFree { get; set; }

        [DataMember]
        public Decimal Quantity { get; set; }

        [DataMember]
        public String QuantityUnit { get; set; }

        [DataMember]
        public String PanelId { get; set; }

        [DataMember]
        public String PanelSizeId { get; set; }

        [DataMember]
        public Decimal PriceGrossBeforeDiscount
        {
            get
            {
                // A backing value of zero or below counts as unset; e.g. backing 0 with PriceGross
                // 50 reads 50, while backing 60 reads 60.
                return priceGrossBeforeDiscount > 0 ? priceGrossBeforeDiscount : PriceGross;
            }
            set
            {
                priceGrossBeforeDiscount = value;
            }
        }

        /// <summary>
        /// Public, but it carries no DataMember; the data contract passes the value only through
        /// the property.
        /// </summary>
        public Decimal priceGrossBeforeDiscount = 0M;

        [DataMember]
        [JsonConverter(typeof(JsonBoolConverter))]
        public Boolean bonus { get; set; }

        [DataMember]
        public Boolean RebateApplied { get; set; }

        [DataMember]
        public Decimal RebateAmount { get; set; }

        [DataMember]
        public Boolean NoVatApplied { get; set; }

        /// <summary>
        /// Excluded from data contract, XML and JSON output, so it is not restored when an item is
        /// read back.
        /// </summary>
        [IgnoreDataMember, XmlIgnore, JsonIgnore]
        public Receipt Parent { get; set; }

        public override string ToString()
        {
            // The output spans two lines: the first ends after the rebate flag, and the second
            // holds the rebate amount and the no-VAT flag; a null Name prints as "Name: null".
            return new StringBuilder()
                .Append(this.Name??"Name: null")
                .Append("; ")
                .Append("PriceGross: ").Append(this.PriceGross.ToString())
                .Append("; ")
                .Append("PriceGrossBeforeDiscount: ").Append(this.PriceGrossBeforeDiscount.ToString())
                .Append("Rebate: ").AppendLine(this.RebateApplied ? "yes" : "no")
                .Append("RebateAmmount: ").Append(this.RebateAmount.ToString())
                .Append("No VAT: ").AppendLine(this.NoVatApplied ? "yes" : "no")
                .ToString();
        }
    }

    [Obsolete("Używane tylko w jednym miejscu. Prawdopodobnie stworzona po to, żeby mieć skrót do szybszego tworzenia obiektów - ten wieloparametrowy konstruktor. Do wywalenia.")]
    public class ReceiptItemBox
    {
        private readonly ReceiptItem item;

        public ReceiptItemBox(String name, Decimal priceGross, Decimal vat, Boolean vatFree, Decimal quantity, Boolean bonus)
        {
            // The pre-discount price gets the same value, so the item starts with no discount, and
            // QuantityUnit gets an empty string rather than null.
            this.item = new ReceiptItem();

            this.item.Name = name;
            this.item.PriceGross = priceGross;
            this.item.PriceGrossBeforeDiscount = priceGross;
            this.item.Vat = vat;
            this.item.VatFree = vatFree;
            this.item.Quantity = quantity;
            this.item.QuantityUnit = "";
            this.item.bonus = bonus;
        }

        public ReceiptItem GetReceiptItem()
        {
            // Returns the same instance on each call rather than a copy.
            return this.item;
        }
    }
}
