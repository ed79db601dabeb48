namespace FENROREX.Fiskalizator.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One VAT rate and the letter the fiscal printer prints for it.
    /// </summary>
    public class VatRate
    {
        public decimal Vat { get; set; }
        public string Symbol { get; set; }
        public bool VatFree { get; set; }

        public VatRate()
        {
        }

        public VatRate(decimal vat, string symbol, bool vatFree)
        {
            Vat = vat;
            Symbol = symbol;
            VatFree = vatFree;
        }

        /// <summary>
        /// The usual letters of the Polish rates: 23 A, 8 B, 5 C, 0 D; empty for any other rate.
        /// </summary>
        public static string GetDefaultSymbol(double rate)
        {
            switch ((int)Math.Round(rate))
            {
                case 23: return "A";
                case 8: return "B";
                case 5: return "C";
                case 0: return "D";
                default: return "";
            }
        }
    }

    /// <summary>
    /// A fiscal printer's VAT mapping: rates to symbols, and the symbol of exempt ("zw") sales.
    /// </summary>
    public class VatRates
    {
        public List<VatRate> Rates { get; set; } = new List<VatRate>();

        public string ExemptRate { get; set; }

        /// <summary>
        /// Adds the rate, replacing an earlier mapping of the same rate.
        /// </summary>
        public void AddRate(VatRate rate)
        {
            Rates.RemoveAll(r => r.Vat == rate.Vat);
            Rates.Add(rate);
        }

        public static VatRates CreateDefault()
        {
            var result = new VatRates { ExemptRate = "E" };
            foreach (var rate in new[] { 23, 8, 5, 0 })
                result.AddRate(new VatRate(rate, VatRate.GetDefaultSymbol(rate), false));
            return result;
        }

        public VatRates DeepCopy()
        {
            return new VatRates
            {
                ExemptRate = ExemptRate,
                Rates = Rates.Select(r => new VatRate(r.Vat, r.Symbol, r.VatFree)).ToList()
            };
        }

        /// <summary>
        /// A forced symbol wins; exempt sales take ExemptRate; otherwise the symbol mapped to the
        /// rate. Null when nothing is mapped.
        /// </summary>
        public string GetSymbolByVat(decimal vat, bool vatFree, char forcedVatSymbol)
        {
            string symbol;
            if (forcedVatSymbol != '\0')
                symbol = forcedVatSymbol.ToString();
            else if (vatFree)
                symbol = ExemptRate;
            else
                symbol = Rates.FirstOrDefault(r => r.Vat == vat)?.Symbol;
            return string.IsNullOrEmpty(symbol) ? null : symbol;
        }

        /// <summary>
        /// The new Posnet protocol's rate index: "0" for A up to "6" for G; a reverse-charge receipt
        /// uses the 0 % rate. Empty when nothing is mapped.
        /// </summary>
        public string GetVatSymbolNewPosnet(ReceiptItem item, char forcedVatSymbol)
        {
            bool asZero = item.Parent != null && item.Parent.AsZero;
            string symbol = GetSymbolByVat(asZero ? 0 : item.Vat, !asZero && item.VatFree, forcedVatSymbol);
            if (symbol == null || symbol.Length != 1 || char.ToUpper(symbol[0]) < 'A' || char.ToUpper(symbol[0]) > 'G')
                return "";
            return (char.ToUpper(symbol[0]) - 'A').ToString();
        }

        public override string ToString()
        {
            return string.Join(", ", Rates.Select(r => r.Vat + "%=" + r.Symbol)) + (string.IsNullOrEmpty(ExemptRate) ? "" : ", zw=" + ExemptRate);
        }
    }
}
