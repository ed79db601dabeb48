/*
 * Abstract base for fiscal printer drivers. Subclasses implement printing, the connection test,
 * the drawer and shutdown, while this class keeps the PrinterSettings they share and the helpers
 * they call. SplitDataLines and SplitBuyerData cut long text into receipt-width lines through the
 * common SplitLine routine, which prefers a separator near the limit to a hard cut. Line width
 * comes from settings first, then from the static command-line value, then from a driver default.
 * SetTestReceiptSettings writes into the same settings object that the other members read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using FENROREX.Fiskalizator.Common.Service;
using FENROREX.Fiskalizator.Common;
using AACE.Localization;
using FENROREX.Fiskalizator.Common.FiscalPrinters;

namespace FENROREX.Fiskalizator.Common
{
    public abstract class FiscalPrinter
    {
        protected PrinterSettings _settings;
        public bool Constructed;
        /// <summary>
        /// Static, so one value serves every printer instance; null lets each driver's
        /// DefaultMaxLineLength fallback apply.
        /// </summary>
        public static int? CommandLineMaxLength;
        public static int? CommandMinNameLength;
        public abstract void InitializePrinter();

        public abstract ErrorCode PrintReceipt(Receipt receipt);

        public abstract ErrorCode PrintInvoice(Invoice invoice); 

        public abstract ErrorCode TestFiscalPrinterConnection();

        public abstract ErrorCode OpenDrawer();

        public abstract void ClosePrinter();

        public abstract string GetDriverName();

        public abstract void ForceVatSymbol(char symbol);

        protected int MaxBuyerDataLineNumber { get { return _settings.MaxBuyerDataLineNumber; } }
        /// <summary>
        /// Buyer lines are always 40 characters wide; only their count comes from settings.
        /// </summary>
        protected int MaxBuyerDataLineLength { get { return 40; } }

        internal VatRates VatRates
        {
            get { return _settings.VatRates; }
        }

        public FiscalPrinter(PrinterSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            _settings = settings;
            Constructed = false;
        }

        public string FiscalPrinterPort
        {
            get { return _settings.FiscalPrinterPort; }
        }

        public bool PrintRebates
        {
            get { return _settings.PrintRebates; }
        }
        public PaymentType OnDeliveryPaymentType
        {
            get
            {
                return _settings.OnDeliveryPayment;
            }
        }

        public bool DriverDisposed = false;

        /// <summary>
        /// Fallback for drivers without cashier login: it logs and returns error 1200.
        /// </summary>
        public virtual ErrorCode CashierLogin(string cashierName, string cashName)
        {
            return ErrorLogger.AndLog(new ErrorCode(1200, "LogowanieKasjeraJestNiedostepneDlaAktualnieWybranejDrukarki".TranslateKey(), ""));
        }

        public virtual ErrorCode CashierLogout(string cashierName, string cashName)
        {
            return ErrorLogger.AndLog(new ErrorCode(1200, "LogowanieKasjeraJestNiedostepneDlaAktualnieWybranejDrukarki".TranslateKey(), ""));
        }

        /// <summary>
        /// Dzieli string data na wiele linii o dlugosci mniejszej niz maxLineLength;
        /// Pomija, lub obcinia fragment, ktory przekroczy dlugosc maxDataLength, uwzgledniajac nowe linie.
        /// </summary>
        protected List<string> SplitDataLines(string data, int maxLineLength, int maxDataLength = 0)
        {
            var separators = new List<char> { ',', ' ', '-', '_' };
            var lineList = new List<string> { data };
            int i = 0;
            var charCount = 0;

            // Each pass splits line i if it is too long, counts it and moves on, so the last line
            // counts towards maxDataLength too.
            while (i < lineList.Count)
            {
                // SplitLine reads the character at index maxLineLength, so it is only called on
                // longer lines; the tail it inserts at i+1 is the next line checked.
                if (lineList[i].Length > maxLineLength)
                    SplitLine(lineList, separators, i, maxLineLength, true);
                charCount += lineList[i].Length;
                // The list grows only by insertion right after line i, so at most one line follows
                // here, and cutting line i by the overflow and dropping that follower leaves
                // exactly maxDataLength characters. Example: 100 characters without separators,
                // width 40 and limit 50 give lines of 39 and 61, then 39, 39 and 22; at the second
                // line the count is 78, so that line is cut by 28 to 11 and the 22-character line
                // is dropped.
                if (maxDataLength > 0 && charCount > maxDataLength)
                {
                    int removeFromCharNumber = charCount - maxDataLength;
                    int maxPossibleIndexToCut = lineList[i].Length - removeFromCharNumber;
                    lineList[i] = lineList[i].Substring(0, maxPossibleIndexToCut);
                    if (lineList.ElementAtOrDefault(i + 1) != null)
                        lineList.RemoveAt(i + 1);
                    break;
                }
                i++;
            }
            return lineList;
        }
        protected string GetBuyerName(string buyerData)
        {
            // Buyer data fields are ';'-separated, and the first one is the name.
            return buyerData.Split(';').FirstOrDefault() ?? string.Empty;
        }

        protected List<string> SplitBuyerData(string buyerData)
        {
            var separators = new List<char> {',', ' ', '-', '_'};
            var buyerDataList = buyerData.Split(';').ToList();

            // Walks backwards so that lines inserted after index i do not shift fields still to be
            // visited.
            for (int i = buyerDataList.Count - 1; i >= 0; i--)
            {
                if (buyerDataList[i].Length > MaxBuyerDataLineLength)
                {
                    // Splitting works on a copy, so a failed attempt, which may already have
                    // changed later lines, is discarded.
                    List<string> buyerDataBackup = new List<string>(buyerDataList);
                    if (TrySplitBuyerLine(buyerDataBackup, separators, i))
                    {
                        buyerDataList = new List<string>(buyerDataBackup);
                    }
                    else
                    {
                        // buyer data is too long and cannot split it to multiple lines - cut text
                        buyerDataList[i] = buyerDataList[i].Substring(0, MaxBuyerDataLineLength - 1);
                    }
                }
            }

            return buyerDataList;
        }

        /// <summary>
        /// trys to split buyer lines definded in buyerDataList in positions (from lower index), which are longer then MaxBuyerDataLineLength.
        /// If this operation finished successfully, true is returned.
        /// If buyer data cannot be longer (cannot split, because it requires too many lines)  false is returned.
        /// </summary>
        private bool TrySplitBuyerLine(List<string> buyerDataList, List<char> separators, int indexLineToSplit)
        {
            // A split can push text into later lines, so every line from here to the end is
            // rechecked.
            for (int i = indexLineToSplit; i < buyerDataList.Count; i++)
            {
                if (buyerDataList[i].Length > MaxBuyerDataLineLength)
                {
                    // A line may be split if a later line exists or one more line fits within
                    // MaxBuyerDataLineNumber. The tail becomes a new line while the count is under
                    // that maximum; otherwise it is prefixed to the next line, which may then be
                    // split in turn.
                    if (i + 1 < buyerDataList.Count || buyerDataList.Count + 1 <= MaxBuyerDataLineNumber)
                    {
                        SplitLine(buyerDataList, separators, i, MaxBuyerDataLineLength, buyerDataList.Count < MaxBuyerDataLineNumber);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private void SplitLine(List<string> textLines, List<char> separators, int indexOfLineToSplit, int maxDataLineLength, bool splitToNewLine)
        {
            bool splitSucceeded = false;
            int lineSplitChar = maxDataLineLength;

            // Searches back from index maxDataLineLength to just above half of it (40 down to 21
            // for width 40), so the head keeps more than half the width.
            for (; lineSplitChar > maxDataLineLength / 2; lineSplitChar--)
            {
                if (separators.Contains(textLines[indexOfLineToSplit][lineSplitChar]))
                {
                    splitSucceeded = true;
                    break;
                }
            }

            if (!splitSucceeded)
            {
                //Unable to find a comma - cut the message
                //either temporarly, or you cant fit it on a receipt
                lineSplitChar = maxDataLineLength - 1;
            }

            // A separator at lineSplitChar is left out of both halves; at a forced cut the tail
            // starts with that character.
            var splitLineTail = textLines[indexOfLineToSplit].Substring(splitSucceeded ? lineSplitChar + 1 : lineSplitChar);

            textLines[indexOfLineToSplit] = textLines[indexOfLineToSplit].Substring(0, lineSplitChar);
            if (splitToNewLine)
            {
                textLines.Insert(indexOfLineToSplit + 1, splitLineTail);
            }
            else
            {
                // Used when no line may be added; the next line must exist.
                textLines[indexOfLineToSplit+1] =  textLines[indexOfLineToSplit+1].Insert(0, splitLineTail + " ");
            }
            
        }

        public virtual int DefaultMaxLineLength
        {
            get
            {
                return CommandLineMaxLength ?? 40;
            }
        }
        public int MaxLineLength {
            get {
                // A positive MaxCharProductName wins; with 0 and no command-line value this is 40,
                // or 36 for the Innova driver.
                return _settings.MaxCharProductName > 0 ? _settings.MaxCharProductName : DefaultMaxLineLength;
            }
        }

        protected virtual int MinNameLength
        {
            get
            {
                return CommandMinNameLength ?? 5;
            }
        }

        public virtual bool SupportsCustomPaymentForm()
        {
            return false;
        }

        public void SetTestReceiptSettings(Option option)
        {
            // A null option changes nothing, and a MaxLineLength of 0 keeps the current
            // product-name width.
            if (option != null)
            {
                _settings.PrintRebates = option.Rabate;
                _settings.PrintPurchasersNip = option.Nip;
                _settings.IdentifyReceiptItems = option.ProductId;
                if (option.MaxLineLength != 0) { _settings.MaxCharProductName = option.MaxLineLength; }
            }
        }

        protected static decimal CalculateRebateForReceiptItem(ReceiptItem product)
        {
            // Each line total is rounded to cents, midpoints away from zero, before subtracting.
            // For quantity 3 at 1.115 before and 1.00 after, 3.345 rounds to 3.35 against 3.00, so
            // the rebate is 0.35.
            decimal PriceGrossBeforeDiscountRounded = Math.Round(product.PriceGrossBeforeDiscount * product.Quantity, 2, MidpointRounding.AwayFromZero);
            decimal PriceGrossRounded = Math.Round(product.PriceGross * product.Quantity, 2, MidpointRounding.AwayFromZero);

            return (PriceGrossBeforeDiscountRounded - PriceGrossRounded);
        }
    }
}
