/*
 * A user control for editing VAT rates in a two-column grid of rate text and symbol. LoadRates
 * fills the grid from a VatRates object, and the exempt rate becomes a row whose rate cell holds
 * "zw". FromGrid first runs ValidateVatRates without a message box, then turns the rows back into
 * a VatRates object, with the "zw" row's symbol stored as ExemptRate. Validation stops at the
 * first bad row, and GetErrorMessage turns the result into localized text. The buttons add blank
 * or "zw" rows, remove the selected row, or remove rows whose symbol is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AACE.Localization;
using AACE.WinForms;
using FENROREX.Fiskalizator.Common;

namespace FENROREX.Fiskalizator
{
    public partial class VatConfig : UserControl
    {
        /// <summary>
        /// Marks the exempt row in the rate column. FromGrid and ValidateVatRates compare it
        /// exactly, while btnAddExempt_Click compares it after trimming.
        /// </summary>
        public const string Zw = "zw";

        private const int RateColumn = 0;
        private const int SymbolColumn = 1;

        private FENROREX.Fiskalizator.Common.VatRates _editedVatRates;

        /// <summary>
        /// Index of the row AddRate fills next. Only AddRate changes it.
        /// </summary>
        private int _rowIndex = 0;

        public VatConfig()
        {
            InitializeComponent();
			// Runs after InitializeComponent, so the controls it works on already exist.
			AACE.Localization.Loc.Localize(this);
        }

        /// <summary>
        /// Appends an empty row, then writes the rate's text and VatRate.GetDefaultSymbol(rate)
        /// into the row at _rowIndex.
        /// </summary>
        public void AddRate(double rate)
        {
            vatDataGrid.Rows.Add();
            vatDataGrid.Rows[_rowIndex].Cells[RateColumn].Value = rate.ToString();
            vatDataGrid.Rows[_rowIndex].Cells[SymbolColumn].Value = VatRate.GetDefaultSymbol(rate);
            _rowIndex++;
        }

        public VatRates FromGrid()
        {
            // Invalid grid contents give null, and the user sees no message.
            if (ValidateVatRates(false) == false)
                return null;

            // ExemptRate stays empty unless a "zw" row is found.
            var ret = new VatRates {ExemptRate = string.Empty};

            foreach (var rate in vatDataGrid.Rows.Cast<DataGridViewRow>().Where(row => !row.IsNewRow))
            {
                // ToString cannot meet a null here, because validation rejects rows with a null
                // cell.
                var cell = rate.Cells[RateColumn].Value.ToString();
                var symbol = rate.Cells[SymbolColumn].Value.ToString();

                // If there are several "zw" rows, the symbol of the last one wins.
                if (cell == Zw)
                {
                    ret.ExemptRate = symbol;
                }
                else
                {
                    decimal vat;
                    // decimal.TryParse uses the current culture, the same culture rate.ToString()
                    // used in AddRate.
                    if (decimal.TryParse(cell, out vat))
                        ret.AddRate(new VatRate(vat, symbol, false));
                }
            }

            return ret;
        }

        public void LoadRates(VatRates vatRates)
        {
            if (vatRates == null)
                throw new ArgumentNullException("vatRates");

            vatDataGrid.Rows.Clear();

            foreach (var rate in vatRates.Rates)
                vatDataGrid.Rows.Add(new object[] { rate.Vat, rate.Symbol });

            // The exempt row is appended after all numeric rates, and only when its symbol is
            // non-empty.
            if (!string.IsNullOrEmpty(vatRates.ExemptRate))
                vatDataGrid.Rows.Add(new object[] { Zw, vatRates.ExemptRate });

        }

        private void btnRemoveVat_Click(object sender, EventArgs e)
        {
            int? selectedRowIndex = null;

            // SelectedRows is checked after SelectedCells, so a whole-row selection decides which
            // row goes. Only one row is removed per click.
            if (vatDataGrid.SelectedCells.Count > 0)
                selectedRowIndex = vatDataGrid.SelectedCells[0].RowIndex;
            if (vatDataGrid.SelectedRows.Count > 0)
                selectedRowIndex = vatDataGrid.SelectedRows[0].Index;

            if (!selectedRowIndex.HasValue)
                return;

            var row = vatDataGrid.Rows[selectedRowIndex.Value];
            // The grid's placeholder row for new entries cannot be removed.
            if (!row.IsNewRow)
                vatDataGrid.Rows.Remove(row);
        }

        private void btnAddVat_Click(object sender, EventArgs e)
        {
            // The new row has null cells, so validation fails until both cells are filled.
            vatDataGrid.Rows.Add();
        }

        /// <summary>
        /// Maps a validation result to localized text. None gives an empty string, and a value with
        /// no case throws.
        /// </summary>
        private string GetErrorMessage(VatRatesError error)
        {
            switch (error)
            {
                case VatRatesError.None:
                    return string.Empty;
                case VatRatesError.EmptyOrUnassigned:
                    return "NaLiscieWystepujaElementyZPustymiStawkamiVATLubNieprzypisanymiSymbolami".TranslateKey() + ". " +
                           "ProszeUzycPrzyciskuUsunStawkiVATBezSymboliCelemUsunieciaPustychStawekVATINieprzypisanychSymboli".TranslateKey() + ".";
                case VatRatesError.IncorrectRates:
                    return "NaLiscieWystepujaNieprawidloweStawkiVAT".TranslateKey() + ".";
                case VatRatesError.IncorrectSymbolsTooLong:
                    return "NaLiscieWystepujaNieprawidloweSymboleStawekVAT".TranslateKey() + ". " +
                           "SymboleNieMogaBycWieloznakoweIMogaToBycTylkoLitery".TranslateKey();
                case VatRatesError.IncorrectSymbolsNonAlpha:
                    return "NaLiscieWystepujaNieprawidloweSymboleStawekVAT".TranslateKey() + ". " +
                           "MogaToBycTylkoLitery".TranslateKey();
                case VatRatesError.NoVatRates:
                    return "NalezyZdefiniowacPrzynajmniejJednaStawkeVAT".TranslateKey() + ".";
            }
            throw new NotImplementedException("NiewspieranaWartoscEnumeracji".TranslateKey() + ": " + error);
        }

        /// <summary>
        /// Checks run in this order for each row: a null cell, both cells blank, a rate other than
        /// "zw" that does not parse as a decimal, a symbol that is not exactly one character, and a
        /// symbol that is not a letter. For example, "23"/"AB" gives IncorrectSymbolsTooLong, and
        /// "zw" with an empty symbol fails the same length check.
        /// </summary>
        public bool ValidateVatRates(bool showMessage)
        {
            var vatRatesCount = 0;
            var error = VatRatesError.None;

            foreach (DataGridViewRow row in vatDataGrid.Rows)
            {
                if (row.IsNewRow)
                    continue;
                vatRatesCount++;
                if (row.Cells[0].Value == null || row.Cells[1].Value == null)
                {
                    error = VatRatesError.EmptyOrUnassigned;
                    break;
                }

                var symbol = row.Cells[1].Value.ToString();
                var rate = row.Cells[0].Value.ToString();

                // A blank rate with a non-blank symbol passes this check but then fails TryParse,
                // so it also ends as IncorrectRates.
                if (rate.Trim() == string.Empty && symbol.Trim() == string.Empty)
                {
                    error = VatRatesError.IncorrectRates;
                    break;
                }

                if (rate != Zw)
                {
                    decimal vat;
                    if (!decimal.TryParse(rate, out vat))
                    {
                        error = VatRatesError.IncorrectRates;
                        break;
                    }
                }

                if (symbol.Length != 1)
                {
                    error = VatRatesError.IncorrectSymbolsTooLong;
                    break;
                }
                if (!char.IsLetter(symbol.First()))
                {
                    error = VatRatesError.IncorrectSymbolsNonAlpha;
                    break;

                }
            }

            // This is only reached when there are no rows, so no error from the loop is replaced.
            if (vatRatesCount == 0)
                error = VatRatesError.NoVatRates;

            if (error == VatRatesError.None)
                return true;

            if (showMessage)
                MsgBox.ShowBox(GetErrorMessage(error), "BledneStawkiVAT".TranslateKey(), MsgBox.MsgType.Error);

            return false;
        }

        enum VatRatesError
        {
            None,
            EmptyOrUnassigned,
            IncorrectRates,
            IncorrectSymbolsTooLong,
            IncorrectSymbolsNonAlpha,
            NoVatRates
        }

        private void btnRemoveSymbolless_Click(object sender, EventArgs e)
        {
            var i = 0;
            // The index is advanced only when a row is kept, because Remove shifts the later rows
            // up.
            while (i < vatDataGrid.Rows.Count)
            {
                var row = vatDataGrid.Rows[i];
                if (row.IsNewRow)
                {
                    i++;
                    continue;
                }
                // Null stays null and whitespace is trimmed, so a symbol of only spaces counts as
                // missing.
                Func<object, string> GetText = (obj) => obj == null ? null : obj.ToString().Trim();
                var symbol = GetText(row.Cells[1].Value);
                var rate = GetText(row.Cells[0].Value);

                if (string.IsNullOrEmpty(symbol))
                    vatDataGrid.Rows.Remove(row);
                else
                    i++;
            }
        }

        private void btnAddExempt_Click(object sender, EventArgs e)
        {
            // Returns without adding anything if a "zw" row already exists. The new row's empty
            // symbol must be filled in before validation passes.
            foreach (DataGridViewRow row in vatDataGrid.Rows)
                if (row.Cells[0].Value != null)
                    if (row.Cells[0].Value.ToString().Trim() == VatConfig.Zw)
                        return;
            vatDataGrid.Rows.Add(new object[] { VatConfig.Zw, string.Empty });
        }

        private void vatDataGrid_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// Wired to the grid's CellValueChanged in the designer and does nothing.
        /// </summary>
        private void vatDataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            
        }

        private void VatConfig_Load(object sender, EventArgs e)
        {
        }
    }
}
