/*
 * Prepares a Receipt for printing and changes it in place. Process fills in empty currency fields,
 * optionally realigns each item's pre-discount price, and then refuses any receipt that holds an
 * item with a gross price of zero or less. That refusal is logged through ErrorLogger and returned
 * as error code 24 with a translated message.
 */
namespace FENROREX.Fiskalizator.Common
{
    using System;
    using AACE.Localization;
    using System.Linq;
    using FENROREX.Fiskalizator.Common.Service;

    public class ReceiptCorrector
    {
        private readonly Boolean _applyRebates;
        private readonly Receipt _receipt;

        public ReceiptCorrector(Receipt receipt, Boolean applyRebates)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException("receipt");
            }

            this._receipt = receipt;
            this._applyRebates = applyRebates;
        }

        public ErrorCode Process()
        {
            // Runs before the price check; that check reads only PriceGross, which neither step
            // changes.
            AddMissingSettings();
            if (_applyRebates)
            {
                ApplyRebates();
            }
            // A free item fails here even when marked bonus; e.g. one item with PriceGross 0 stops
            // the whole receipt.
            if (this._receipt.Items.Any(item => item.PriceGross <= 0))
            {
                var errorMessage = ("NieMoznaWydrukowacParagonuPoniewazZnajdujeSieWNimTowarZa0Zl".TranslateKey() + ". "
                                  +
                                  "JesliTowarJestGratisowyMozeszZmienicKonfiguracjeWUstawieniachMenuDokumentowSprzedazy".TranslateKey() + ". ");
                return ErrorLogger.AndLog(new ErrorCode(24, errorMessage, ""));
            }
            return ErrorCode.None;
        }

        private void AddMissingSettings()
        {
            // An empty or null exchange rate becomes "1.0" and empty currencies default to PLN;
            // both currencies are then upper-cased, e.g. "eur" becomes "EUR".
            if (String.IsNullOrEmpty(_receipt.ExchangeRate))
            {
                _receipt.ExchangeRate = "1.0";
            }
            if (String.IsNullOrEmpty(_receipt.OrderCurrency))
            {
                _receipt.OrderCurrency = "PLN";
            }
            if (String.IsNullOrEmpty(_receipt.Currency))
            {
                _receipt.Currency = "PLN";
            }
            _receipt.Currency = _receipt.Currency.ToUpper();
            _receipt.OrderCurrency = _receipt.OrderCurrency.ToUpper();
        }

        private void ApplyRebates()
        {
            // Leaves each item's PriceGrossBeforeDiscount at least equal to PriceGross. Bonus
            // items and items with no pre-discount price get it equal to PriceGross, and a lower
            // pre-discount price is raised to PriceGross. E.g. gross 80 with pre-discount 100
            // stays at 100, while gross 120 with pre-discount 100 becomes 120.
            foreach (var item in _receipt.Items)
            {
                if (item.bonus)
                {
                    item.PriceGrossBeforeDiscount = item.PriceGross;
                }
                if (item.PriceGrossBeforeDiscount == 0)
                {
                    item.PriceGrossBeforeDiscount = item.PriceGross;
                }
                if (item.PriceGross > item.PriceGrossBeforeDiscount)
                {
                    item.PriceGrossBeforeDiscount = item.PriceGross;
                }
            }
        }

        private void RecalculateCurrencies()
        {
            if (_receipt.PrinterCurrency == _receipt.Currency)
            {
                return;
            }
            foreach (var item in _receipt.Items)
            {
                item.PriceGross = item.PriceGrossBeforeDiscount;
            }
            var totalGrossPrice = _receipt.Items.Sum(item => item.PriceGross * item.Quantity);
            _receipt.TotalGrossPrice = totalGrossPrice;
            _receipt.TotalPaid = totalGrossPrice;
        }
    }
}
