/*
 * Bundles three flags, a currency string and a maximum line length into one public-field object
 * that is passed around as a unit.
 */
using AACE;

namespace FENROREX.Fiskalizator.Common
{
    public class Option
    {
        public bool Rabate;
        public bool ProductId;
        public bool Nip;
        public string Currency;
        public int MaxLineLength;

        /// <summary>
        /// This constructor leaves MaxLineLength at 0; use the five-argument form when a limit is
        /// needed.
        /// </summary>
        public Option(bool pRabate, bool pProductId, bool pNip, string pCurrency)
        {
            this.Rabate = pRabate;
            this.ProductId = pProductId;
            this.Nip = pNip;
            this.Currency = pCurrency;
        }

        public Option(bool pRabate, bool pProductId, bool pNip, string pCurrency, int pMaxLineLength)
        {
            this.Rabate = pRabate;
            this.ProductId = pProductId;
            this.Nip = pNip;
            this.Currency = pCurrency;
            this.MaxLineLength = pMaxLineLength;
        }
    }
}
