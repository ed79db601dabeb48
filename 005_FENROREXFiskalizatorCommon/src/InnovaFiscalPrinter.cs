/*
 * Implements FiscalPrinter for Innova printers by handing each printer operation to an
 * InnovaAPIWrapper created in InitializePrinter. That method must run before any other call, since
 * the wrapper field is empty until then. PrintReceipt forwards any forced VAT symbol, sends the
 * items one by one, strips the POS/PA/ prefix from the system number, sets the payment form and
 * closes the receipt. Wrapper failures are turned into logged error codes tagged with the driver
 * name.
 */
using System.Collections.Generic;
using FENROREX.Fiskalizator.Common.Service;
using FENROREX.Fiskalizator.Common.FiscalPrinters;
using AACE.Localization;

namespace FENROREX.Fiskalizator.Common
{
    public class InnovaFiscalPrinter : FiscalPrinter
    {
        public InnovaAPIWrapper printer;
        public static readonly string DriverName = "InnovaFiscalPrinter";
        public override string GetDriverName()
        {
            return DriverName;
        }
        public string PrinterPort = "";
        private char ForcedVatSymbol = '\0';

        public InnovaFiscalPrinter(PrinterSettings settings, bool loadDriver)
            : base(settings)
        { }

        public override void ForceVatSymbol(char symbol)
        {
            ForcedVatSymbol = symbol;
        }

        public override void InitializePrinter()
        {
            PrinterPort = _settings.FiscalPrinterPort;
            printer = new InnovaAPIWrapper(PrinterPort, _settings);
        }

        /// <summary>
        /// Because it returns bool, this hides rather than overrides the base method, so a call
        /// through a FiscalPrinter reference still gets the base error 1200.
        /// </summary>
        public bool CashierLogin(string cashierName, string cashName)
        {
            return true;
        }

        public override bool SupportsCustomPaymentForm()
        {
            return true;
        }

        public bool CashierLogout(string cashierName, string cashName)
        {
            return true;
        }

        public bool CheckPrinter()
        {
            return true;
        }

        /// <summary>
        /// A narrower 36-character default for this driver, still replaced by the command-line
        /// value.
        /// </summary>
        public override int DefaultMaxLineLength
        {
            get
            {
                return CommandLineMaxLength ?? 36;
            }
        }
        
        /// <summary>
        /// Wypisuje na wydruk produkty i płacone sumy.
        /// </summary>
        public override FENROREX.Fiskalizator.Common.Service.ErrorCode PrintReceipt(Receipt receipt)
        {
            // In dummy mode the wrapper is never constructed, so this check is skipped there.
            if (!printer.Constructed && !PreSettings.AllowDummyPrintersPrinting)
            {
                return ErrorLogger.AndLog(InovaErrorCode(850, "SterownikDrukarkiNieZostalZainicjowanyPrawidlowoProszeSprobowacPonownie".TranslateKey()));
            }

            // Only a set symbol is forwarded, so the wrapper keeps its earlier symbol when none is
            // set here.
            if (ForcedVatSymbol != '\0')
            {
                printer.ForceVatSymbol(ForcedVatSymbol);
            }
            receipt.ResetPaymentType();
            int vat = 0;
            foreach (ReceiptItem item in receipt.Items)
            {
                // Only -1 is checked, returned when an item's VAT symbol is unusable; by then the
                // wrapper has already cancelled the transaction.
                vat = (int)printer.PrintLine(receipt, item, MaxLineLength);
                if (vat == -1)
                {
                    return ErrorLogger.AndLog(InovaErrorCode(841, "NieprawidlowySymbolVAT".TranslateKey()), item);
                }
            }

            // Drops the seven-character "POS/PA/" prefix, so "POS/PA/123" becomes "123"; a number
            // that is only the prefix is kept.
            if (receipt.SystemNumber.Length > 7 && receipt.SystemNumber.StartsWith("POS/PA/"))
            {
                receipt.SystemNumber = receipt.SystemNumber.Substring(7, receipt.SystemNumber.Length - 7);
            }

            KeyValuePair<bool, string> pair = SetPaymentForm(receipt);

            // The receipt is closed even when setting the payment form failed; that failure is
            // reported afterwards as 8511.
            printer.CloseReceipt((double)receipt.TotalPaid, receipt.SystemNumber, receipt.CashierName);

            if (!pair.Key)
            {
                return ErrorLogger.AndLog(InovaErrorCode(8511, pair.Value));
            }

            return ErrorCode.None;
        }

        private KeyValuePair<bool, string> SetPaymentForm(Receipt receipt)
        {
            ILogger logger = PaymentFormErrorsLoggerFactory.GetLogger();
            KeyValuePair<bool, string> pair;
            // Exceptions from the wrapper become a false result carrying the message, so
            // PrintReceipt still goes on to close the receipt.
            try
            {
                pair = printer.SetPaymentForm(receipt.PaymentForm, receipt.PaymentType, (double)receipt.TotalPaid);
                if (pair.Key)
                {
                    logger.LogInfo(string.Format("UstawienieFormyPlatnosciXPowiodloSie".TranslateKey(), receipt.PaymentType));
                }
                else
                {
                    logger.LogError(string.Format("UstawienieFormyPlatnosciXPowiodloSie".TranslateKey() + "Blad".TranslateKey() + " {1}", receipt.PaymentType,
                        pair.Value));
                }
            }
            catch (System.Exception e)
            {
                pair = new KeyValuePair<bool, string>(false, e.FullMessage());
                logger.LogError(string.Format("UstawienieFormyPlatnosciXPowiodloSie".TranslateKey() + "Blad".TranslateKey() + " {1}", receipt.PaymentType, e.FullMessage()));
            }
            
            return pair;
        }


        /// <summary>
        /// Testuje połączenie z FPP. 
        /// </summary>
        public override ErrorCode TestFiscalPrinterConnection()
        {
            if (!printer.Constructed)
            {
                ErrorCode error = InovaErrorCode(850, "SterownikDrukarkiNieZostalZainicjowanyPrawidlowoProszeSprobowacPonownie".TranslateKey());
                return ErrorLogger.AndLog(error);
            }

            // Sends a beep; an empty message means the printer answered.
            string error1 = printer.CheckPrinterConnection(true);

            if (error1 == string.Empty)
                return ErrorCode.None;

            return ErrorLogger.AndLog(InovaErrorCode(841, error1));
        }

        /// <summary>
        /// Zamyka FPP.
        /// </summary>
        public override void ClosePrinter()
        {
            // Skipped for a wrapper that failed to construct, and DriverDisposed keeps a second
            // call from disposing again.
            if (!printer.Constructed) return;
            if (DriverDisposed) return;
            printer.Dispose();
            DriverDisposed = true;
        }

        /// <summary>
        /// Otwiera szufladÄ kasy.
        /// </summary>
        public override ErrorCode OpenDrawer()
        {
            if (!printer.Constructed)
            {
                return ErrorLogger.AndLog(InovaErrorCode(850, "SterownikDrukarkiNieZostalZainicjowanyPrawidlowoProszeSprobowacPonownie".TranslateKey()));
            }
            ErrorCode error;
            int openDrawerResult = printer.OpenDrawer(out error);
            // A drawer command result of 1 means success. Any other value, including -1 when the
            // port failed, is passed with the wrapper's error and code 837 to ErrorCode.From, and
            // the result is marked failed and logged with that value.
            if (openDrawerResult == 1)
            {
                return ErrorCode.None;
            }

            ErrorCode ecode = ErrorCode.From(error, 837, "WystapilProblemZOtwarciemSzuflady".TranslateKey());
            ecode.Success = false;
            return ErrorLogger.AndLog(ecode, openDrawerResult);
        }

        /// <summary>
        /// Tags every error from this driver with DriverName.
        /// </summary>
        public ErrorCode InovaErrorCode(int errorCode, string errorMessage)
        {
            return new ErrorCode(errorCode, errorMessage, DriverName);
        }

        public override FENROREX.Fiskalizator.Common.Service.ErrorCode PrintInvoice(Invoice invoice)
        {
            throw new System.NotSupportedException();
        }
    }

}
