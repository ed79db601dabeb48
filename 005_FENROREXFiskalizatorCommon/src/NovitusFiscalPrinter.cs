/*
 * Drives a Novitus fiscal printer through the OICFiscalPrinter driver object to print receipts and
 * VAT invoices, log cashiers in and out, open the cash drawer and report device status.
 * InitializePrinter must run first to set up the port and activate the driver. Each print
 * operation then checks the connection, opens a document, sends its items, builds a summary with
 * payment amounts and closes the document. CheckOperation turns each driver call's boolean result
 * into a message string, where an empty string means success, and failures become logged ErrorCode
 * values with Novitus-specific numbers. The driver instance is the only shared state, and
 * ClosePrinter releases it.
 */
using AACE.Extensions;
using AACE.Localization;
using FENROREX.Fiskalizator.Common.FiscalPrinters;
using FENROREX.Fiskalizator.Common.Service;
using OICFiscalPrinterLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FENROREX.Fiskalizator.Common
{
    public sealed class NovitusFiscalPrinter : FiscalPrinter
    {
        /// <summary>
        /// Created only when the constructor's loadDriver is true. When it stays null,
        /// DefaultMaxLineLength is the only member that checks for null; the others dereference it
        /// directly, so they need a loaded driver.
        /// </summary>
        private OICFiscalPrinter fiscalPrinter;
        /// <summary>
        /// Assigned to the driver's PrinterDriver property in InitializePrinter; a later change has
        /// no effect until InitializePrinter runs again.
        /// </summary>
        public string DriverInfo;

        public override string GetDriverName()
        {
            return DriverName;
        }

        public override void ForceVatSymbol(char symbol)
        {
            ForcedVatSymbol = symbol;
        }
        /// <summary>
        /// Holds '\0' until ForceVatSymbol sets it. The value is forwarded to both the VAT-symbol
        /// lookup and product-name building for every receipt and invoice item.
        /// </summary>
        char ForcedVatSymbol = '\0';

        /// <summary>
        /// Appended to user-facing error texts and passed as the source of every ErrorCode built by
        /// NovitusErrorCode.
        /// </summary>
        static public readonly string DriverName = "NovitusFiscalPrinter";

        public NovitusFiscalPrinter(string driverInfo, PrinterSettings settings, bool loadDriver)
            : base(settings)
        {
            // Without the driver the object can still be built, and DefaultMaxLineLength then
            // falls back to the override or the base value.
            if (loadDriver)
            {
                fiscalPrinter = new OICFiscalPrinterLib.OICFiscalPrinter();
            }

            DriverInfo = driverInfo;
        }

        public override ErrorCode CashierLogin(string cashierName, string cashName)
        {
            bool result = fiscalPrinter.CashierLogIn(cashierName, cashName);
            // On failure, code 1871 carries the text from CheckOperation(false), which is never
            // empty because it falls back to a translated internal-error message.
            if (result)
                return ErrorCode.None;
            else return ErrorLogger.AndLog(NovitusErrorCode(1871, CheckOperation(false)));
        }


        public override ErrorCode CashierLogout(string cashierName, string cashName)
        {
            // cashierName and cashName are not used, since the driver logout takes no arguments; a
            // failure reuses the same 1871 code as login.
            bool result = fiscalPrinter.CashierLogOut();
            if (result)
                return ErrorCode.None;
            else return ErrorLogger.AndLog(NovitusErrorCode(1871, CheckOperation(false)));
        }

        public override bool SupportsCustomPaymentForm()
        {
            return true;
        }

        /// <summary>
        /// Initializes the fiscal printer.
        /// </summary>
        public override void InitializePrinter()
        {
            // The driver is deactivated before its port name, driver and config string change, and
            // reactivated afterwards; ResetPort runs only once the driver is active again.
            fiscalPrinter.Active = false;

            string portName;
            string portConfigString;
            

            // Any connection type other than InternetConnection falls into the serial branch, so
            // an unset or unknown type uses the configured serial port at 9600 baud, 8 data bits,
            // no parity, one stop bit and no flow control.
            switch (_settings.PrinterConnectionType)
            {
                case PrinterConnectionTypes.SerialConnection:
                default:
                    portName = _settings.FiscalPrinterPort;
                    portConfigString = string.Format("PortName={0};DataBits=8;Speed=9600;Parity=N;StopBits=1;FlowControl=N", _settings.FiscalPrinterPort);
                    break;
                case PrinterConnectionTypes.InternetConnection:
                    // For a network connection the port name is the literal "TCP/IP", and the host
                    // and port come from the printer's IP address and network port settings.
                    portName = "TCP/IP";
                    portConfigString = string.Format("PortName={0};Host={1};Port={2}", "TCP/IP", _settings.PrinterAddressIp, _settings.PrinterNetworkPort);
                    break;
            }

            fiscalPrinter.PortName = portName;

            fiscalPrinter.PrinterDriver = DriverInfo;
            fiscalPrinter.PortConfigString = portConfigString;
            // Timeout for ordinary commands. PrintInvoice raises it for closing and finalizing an
            // invoice and puts this value back afterwards.
            fiscalPrinter.Timeout = 3500;
            fiscalPrinter.Active = true;
            fiscalPrinter.ResetPort();

            // Transmission logging is switched on only when Config.PrinterDebug is set.
            SetDebugMode(fiscalPrinter);
        }

        public override ErrorCode TestFiscalPrinterConnection()
        {
            bool onError = false;
            bool onLine = false; // czy jest połączenie z drukarką 
            bool paperOut = false; // czy jest skończony papier
            bool otherError = false; // czy wystąpił jakis inny błąd (mogą się tu kryć błędy przepełnienia czy inne błędy mechaniczne)
            string errInfo = "";

            // A false return from ReadPrinterStatus triggers the error branch; on a true return
            // the method succeeds without looking at the three flags.
            onError = ReadPrinterStatus(ref onLine, ref paperOut, ref otherError);

            // The beep is sent before the status is evaluated, so it sounds on both success and
            // failure.
            fiscalPrinter.Beep();

            if (!onError)
            {
                // The flags are tested in order: offline, then paper out, then other error. If
                // none is set, errInfo stays empty and the 842 message holds only a space and the
                // driver name.
                if (!onLine)
                    errInfo = AACE.Localization.LocExtensions.TranslateKey("KomunikacjaNaWybranymPorcieCOMNiePowiodlaSie") +  AACE.Localization.LocExtensions.TranslateKey("ZmienPortLubSprawdxCzyDrukarkaJestWlaczonaOrazCzyZostalWybranyOdpowiedniModelDrukarki");
                else if (paperOut)
                    errInfo =  AACE.Localization.LocExtensions.TranslateKey("BladDrukarkiBrakPapieruWDrukarce");
                else if (otherError)
                    errInfo = AACE.Localization.LocExtensions.TranslateKey("BladDrukarkiWystapilBladMechanizmuLubProgramuWewnetrznegoDrukarki");
                return ErrorLogger.AndLog(NovitusErrorCode(842, errInfo + " " + DriverName));
            }

            return ErrorCode.None;
        }

        public string CheckPrinterConnection()
        {
            bool onError = false;
            bool onLine = false; // czy jest połączenie z drukarką 
            bool paperOut = false; // czy jest skończony papier
            bool otherError = false; // czy wystąpił jakis inny błąd (mogą się tu kryć błędy przepełnienia czy inne błędy mechaniczne)
            string errInfo = "";

            // Same status read as TestFiscalPrinterConnection, but with no beep, different offline
            // wording and a fallback message when no flag explains the failure. The result is
            // therefore non-empty exactly when the read returns false, and PrintReceipt and
            // PrintInvoice treat any non-empty return as a blocking 843 error.
            onError = ReadPrinterStatus(ref onLine, ref paperOut, ref otherError);

            if (!onError)
            {
                if (!onLine)
                    errInfo = AACE.Localization.LocExtensions.TranslateKey("BladKomunikacjiZDrukarka") + AACE.Localization.LocExtensions.TranslateKey("KomunikacjaZDrukarkaNiePowiodlaSieSprawdxCzyDrukarkaJestWlaczonaOrazSprawdxUstawieniaDrukarki");
                else if (paperOut)
                    errInfo = AACE.Localization.LocExtensions.TranslateKey("BladDrukarkiBrakPapieruWDrukarce");
                else if (otherError)
                    errInfo = AACE.Localization.LocExtensions.TranslateKey("BladDrukarkiWystapilBladMechanizmuLubProgramuWewnetrznegoDrukarki");
                else
                    errInfo = AACE.Localization.LocExtensions.TranslateKey("CheckPrinterConnectionNiezidentyfikowanyBladPodczasKomunikacjiZDrukarka");
                // DriverName is appended with no separator.
                errInfo += DriverName;
            }

            return errInfo;
        }

        /// <summary>
        /// Reads the printer status.
        /// </summary>
        /// <param name="onLine">if set to <c>true</c> [on line].</param>
        /// <param name="paperOut">if set to <c>true</c> [paper out].</param>
        /// <param name="otherError">if set to <c>true</c> [other error].</param>
        public bool ReadPrinterStatus(ref bool onLine, ref bool paperOut, ref bool otherError)
        {
            // ReadDLEStatus fills the three ref flags, and its return is passed back unchanged;
            // callers read the flags only when it returns false.
            bool onError = false;

            // odczytuje stan drukarki
            return onError = fiscalPrinter.ReadDLEStatus(ref onLine, ref paperOut, ref otherError);


        }

        public bool CheckPrinter()
        {
            bool onLine = false; // czy jest połączenie z drukarką 
            bool paperOut = false; // czy jest skończony papier
            bool otherError = false; // czy wystąpił jakis inny błąd (mogą się tu kryć błędy przepełnienia czy inne błędy mechaniczne)

            // Returns the raw ReadDLEStatus result and drops the flags; the other callers treat
            // true as a working printer.
            bool onError = ReadPrinterStatus(ref onLine, ref paperOut, ref otherError);

            return onError;
        }

        /// <summary>
        /// Turns a driver call's boolean result into an error text. An empty return means success,
        /// and callers and their checkError lambdas compare against it.
        /// </summary>
        private string CheckOperation(bool result)
        {
            string operationResult = "";
            if (!result)
            {
                // The driver's own message is used only when the native error code is non-zero. An
                // empty message or a zero code falls back to the translated internal-error text,
                // so a false result never gives an empty string.
                if (fiscalPrinter.LastNativeError != 0)
                {
                    operationResult = fiscalPrinter.LastNativeErrorMessage;
                }
                if (string.IsNullOrEmpty(operationResult))
                {
                    operationResult =  AACE.Localization.LocExtensions.TranslateKey("WewnetrznyBladDrukarki");
                }
            }
            // This check runs whatever result is, so a native error of 27 by itself makes the
            // returned text non-empty and adds the VAT-rate hint.
            if (fiscalPrinter.LastNativeError == 27)
            {
                operationResult +=  AACE.Localization.LocExtensions.TranslateKey("ProblemMozeDotyczycStawkiVAT");
            }
            // DriverName is added only to a non-empty message, so success stays the empty string.
            return !string.IsNullOrEmpty(operationResult) ? operationResult + DriverName : operationResult;
        }
        
        public override int DefaultMaxLineLength
        {
            get
            {
                // A global CommandLineMaxLength override takes priority over the width the device
                // reports.
                if (FiscalPrinter.CommandLineMaxLength.HasValue)
                {
                    return FiscalPrinter.CommandLineMaxLength.Value;
                }
                // Otherwise the device's LineCharCount is used only between 7 and 39, reduced by
                // six. For example, 36 characters per line gives 30, while 40 or a null driver
                // falls back to the base default.
                if (this.fiscalPrinter != null && this.fiscalPrinter.LineCharCount >= 7 && this.fiscalPrinter.LineCharCount <= 39)
                {
                    return this.fiscalPrinter.LineCharCount - 6;
                }
                return base.DefaultMaxLineLength;
            }
        }
        

        /// <summary>
        /// Drukuje na drukarce fiskalnej dowolny paragon, podany w obiekcie Receipt.
        /// </summary>
        /// <param name="receipt">Obiekt 'Receipt' z danymi paragonu, ktory ma zostac wydrukowany na drukarce.</param>
        /// <returns></returns>
        public override ErrorCode PrintReceipt(Receipt receipt)
        {
            string result = "";
            string symbol = "";

            bool receiptNotCompleted = false;

            decimal exchangeRate = 1M;
            bool printRebates = _settings.PrintRebates;

            // The lambda reads result through its closure, so each call sees the latest
            // assignment. When AllowDummyPrintersPrinting is set it always returns false, and
            // every driver error is ignored.
            Func<bool> checkError = () => !PreSettings.AllowDummyPrintersPrinting && result != string.Empty;

            // Any connection problem stops the receipt with code 843 before anything is sent.
            result = CheckPrinterConnection();

            if (result != "")
                return ErrorLogger.AndLog(NovitusErrorCode(843, result));

            // sprawdź czy musisz anulować poprzedni paragon 
            if (fiscalPrinter.ReceiptIsOpen)
                fiscalPrinter.AbortReceipt();

            // otwórz paragon
            result = CheckOperation(fiscalPrinter.OpenReceipt());
            // If opening fails, the receipt is aborted and opened once more; a second failure is
            // caught by the 841 check below, because checkError still sees the retry's result.
            if (checkError())
            {
                fiscalPrinter.AbortReceipt();
                result = CheckOperation(fiscalPrinter.OpenReceipt());
            }

            // The return value of SetDiscountCalculationMethod is not passed to CheckOperation, so
            // the following check still reflects the OpenReceipt result.
            fiscalPrinter.SetDiscountCalculationMethod(0);
            if (checkError())
                return ErrorLogger.AndLog(NovitusErrorCode(841, result));

            string text = "";
            foreach (ReceiptItem item in receipt.Items)
            {
                decimal rebateValue = 0.0M;
                if (!printRebates)
                {
                    // With rebates disabled, the flag is cleared on the caller's own item object.
                    // The item then prints at PriceGross with no discount, and the change stays
                    // visible to the caller.
                    item.RebateApplied = false;
                }
                symbol = _settings.GetSymbolByVat(item.Vat, item.VatFree, ForcedVatSymbol);
                text = Config.GetFinalProductName(item, ForcedVatSymbol, base.MaxLineLength, receipt.AsZero, _settings.IdentifyReceiptItems);
                if (item.RebateApplied)
                    rebateValue = CalculateRebateForReceiptItem(item);
                // The unit price uses Math.Round's default midpoint rule, while the line value
                // rounds away from zero. For example, price 2.345 and quantity 3 give a unit price
                // of 2.34 and a value of 7.035 rounded to 7.04. With a rebate, the pre-discount
                // price is sent and rebateValue goes as a cash discount.
                result = CheckOperation(fiscalPrinter.ReceiptItemEx(text, symbol, Math.Round(!item.RebateApplied ? item.PriceGross : item.PriceGrossBeforeDiscount, 2), (double)item.Quantity, item.QuantityUnit, Math.Round(!item.RebateApplied ? item.PriceGross * item.Quantity : item.PriceGrossBeforeDiscount * item.Quantity, 2, MidpointRounding.AwayFromZero), rebateValue, OICFPDiscountType.ofpdtCash));
                if (checkError())
                {
                    // The first failing item ends the loop, and later items are not sent.
                    receiptNotCompleted = true;
                    break;
                }
            }

            // drukujemy NIP klienta
            if (_settings.PrintPurchasersNip && !string.IsNullOrEmpty(receipt.purchaserNip))
                fiscalPrinter.PrintCustomerIdentifier(OICFPBuyerTaxPayerIDType.tpiNIP, receipt.purchaserNip);

            // The customer tax ID is sent before this check, so it is attempted even when an item
            // failed.
            if (receiptNotCompleted)
            {
                fiscalPrinter.AbortReceipt();
                // receiptNotCompleted is set only when checkError saw a non-empty result, so this
                // branch returns code 122 with the failing item's message.
                if (result.Length > 0)
                    return ErrorLogger.AndLog(NovitusErrorCode(122, result));
                return ErrorCode.None;
            }

                // totalPaid keeps full precision for SetTotal, while amountPaid below is rounded
                // to two places away from zero for SetPaymentForm.
                decimal totalPaid = receipt.TotalPaid;
            // Only EUR is handled here; any other currency skips the exchange-rate step. A rate
            // that is zero, negative or unparsable aborts the receipt before the summary.
            if (receipt.Currency == "EUR")
                {
                    exchangeRate = Config.GetDecimal(receipt.ExchangeRate);
                    if (exchangeRate <= 0.0M)
                    {
                        fiscalPrinter.AbortReceipt();
                        // The inner AndLog call receives the raw rate string and the parsed value
                        // alongside code 123.
                        return ErrorLogger.AndLog(ErrorLogger.AndLog(NovitusErrorCode(123,
                            "NieprawidlowyKursWalutyEUR"), receipt.ExchangeRate, exchangeRate));
                    }

                    // The total in the receipt currency, rounded to two places, is passed for both
                    // amount arguments, and the last two arguments are zero.
                    fiscalPrinter.PaymentCashEUR((double)exchangeRate, 
                        Math.Round((double)receipt.TotalGrossPriceInCurrency, 2), 
                        Math.Round((double)receipt.TotalGrossPriceInCurrency, 2), 
                        0, 
                        0);
                }
                OICFPReceiptSummary summary = fiscalPrinter.CreateReceiptSummary();

                // The three SystemNumberType values are tested separately. SystemNumber prints the
                // number as is, BarCode adds a "#" prefix, and QrCode adds an "@" prefix and also
                // writes the raw number to the driver's indexer slot 0.
                if (_settings.PrintSystemNumber == SystemNumberType.SystemNumber)
                    summary.SystemNumber = receipt.SystemNumber;

                if (_settings.PrintSystemNumber == SystemNumberType.BarCode)
                    summary.SystemNumber = "#" + receipt.SystemNumber;

                if (_settings.PrintSystemNumber == SystemNumberType.QrCode)
                {
                    summary.SystemNumber = "@" + receipt.SystemNumber;
                    fiscalPrinter[0] = receipt.SystemNumber;
                }

                var paymentFormHelper = new NovitusPaymentForms(_settings.OnDeliveryPayment);

                decimal amountPaid = Math.Round(receipt.TotalPaid, 2, MidpointRounding.AwayFromZero);

                var logger = PaymentFormErrorsLoggerFactory.GetLogger();
                // A failure to set the payment form is logged and swallowed, so the receipt still
                // goes on to SetTotal and closing.
                try
                {
                    paymentFormHelper.SetPaymentForm(
                        summary.Amounts,
                        receipt.PaymentType,
                        totalPaid,
                        amountPaid,
                        receipt.Currency,
                        receipt.PrinterCurrency,
                        receipt.PaymentForm);
                    logger.LogInfo(string.Format(LocExtensions.TranslateKey("UstawienieFormyPlatnosciXPowiodloSie"), receipt.PaymentType));
                }
                catch (Exception ex)
                {
                    logger.LogError(string.Format(LocExtensions.TranslateKey("BladPodczasProbyUstawieniaFormyPlatnosciX")
                        + LocExtensions.TranslateKey("Szczegoly") + ": {1}", receipt.PaymentType, ex.FullMessage()));
                }


            // SetTotal works on the same Amounts collection and runs whatever the outcome of
            // SetPaymentForm.
            paymentFormHelper.SetTotal(summary.Amounts,
                totalPaid,
                receipt.Currency,
                receipt.PrinterCurrency);

            result = CheckOperation(fiscalPrinter.CloseReceiptEx2(summary));

                    // The amounts are cleared after the close call and before its outcome is
                    // checked.
                    summary.Amounts.Clear();

                
            // The drawer opens only when the receipt closed without error. On failure the receipt
            // is aborted, and 843 is returned with the close message.
            if (checkError())
                fiscalPrinter.AbortReceipt();
            else
            {
                fiscalPrinter.OpenDrawer(0);
            }

            if (result != "")
                return ErrorLogger.AndLog(NovitusErrorCode(843, result));

            return ErrorCode.None;
        }

        public override void ClosePrinter()
        {
            // DriverDisposed makes repeated calls harmless, since the driver is deactivated and
            // closed only on the first call.
            var b = DriverDisposed;
            if (b) return;
            fiscalPrinter.Active = false;
            fiscalPrinter.Close();
            DriverDisposed = true;
        }

        public override ErrorCode OpenDrawer()
        {
            // Drawer 0 is the only drawer this class opens, both here and after successful
            // printing.
            bool result = fiscalPrinter.OpenDrawer(0);
            if (!result)
                return ErrorLogger.AndLog(NovitusErrorCode(837, AACE.Localization.LocExtensions.TranslateKey("WystapilProblemZOtwarciemSzuflady")));
            else
                return ErrorCode.None;
        }

        private static void SetDebugMode(OICFiscalPrinter fiscalPrinter)
        {
            if (Config.PrinterDebug)
            {
                fiscalPrinter.LogTransmission = true;
                // Logs go to the executable's directory, with a trailing backslash added to the
                // folder path.
                fiscalPrinter.LogFolderName = Path.GetDirectoryName(Application.ExecutablePath) + "\\";
            }
        }

        public ErrorCode NovitusErrorCode(int errorCode, string errorMessage)
        {
            // Pairs a Novitus-specific code and message with DriverName as the source; every error
            // this class returns is built here.
            return new ErrorCode(errorCode, errorMessage, DriverName);
        }

        /// <summary>
        /// Drukuje fakutrę VAT
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        public override ErrorCode PrintInvoice(Invoice invoice)
        {
            string result = "";
            bool receiptNotCompleted = false;
            decimal exchangeRate = 1M;

            Func<bool> checkError = () => !PreSettings.AllowDummyPrintersPrinting && result != string.Empty;

            result = CheckPrinterConnection();

            if (result != "") return ErrorLogger.AndLog(NovitusErrorCode(843, result));

            // sprawdź czy musisz anulować poprzedni paragon 
            if (fiscalPrinter.ReceiptIsOpen)
                fiscalPrinter.InvoiceCancel();

            // otwórz paragon
            List<string> buyerData = SplitBuyerData(invoice.CompanyName);
            // The open parameters are filled field by field below and sent in one InvoiceOpen
            // call.
            OICFPInvoiceOpenParameters openParams = fiscalPrinter.CreateInvoiceOpenParameters();
            var paymentFormHelper = new NovitusPaymentForms(_settings.OnDeliveryPayment);
            // The copy count maps to AdditionalCopyCount: zero or less gives 255, 1 to 9 give one
            // less (3 copies give 2 additional), and 10 or more are capped at 9.
            if (invoice.CopyCount <= 0)
                openParams.AdditionalCopyCount = 255;
            else if (invoice.CopyCount < 10) // between 1 and 9
                openParams.AdditionalCopyCount = invoice.CopyCount - 1;
            else
                openParams.AdditionalCopyCount = 9;
            openParams.InvoiceNumber = invoice.InvoiceNr;
            openParams.BuyerTaxPayerID = invoice.NIP;
            // Only the first six buyer data lines are considered. Missing or empty ones are
            // skipped, so no blank lines reach the printer.
            for (int i = 0; i < 6; i++)
            {
                string temp = EnumerableExtensions.TryGetValue(buyerData, i, "");
                if (string.IsNullOrEmpty(temp))
                {
                    continue;
                }
                openParams.BuyerData.Add(temp);
            }
            openParams.BuyerName = GetBuyerName(invoice.CompanyName);
            // Fixed print and summary flags are set here. When SaleDate is empty, another flag bit
            // is OR-ed in instead of a sale date being set.
            openParams.PrintFlags = 138417152;
            openParams.BuyerDataAlignment = OICFPTextAlignment.taCenter;
            openParams.SummaryFlags = 4;
            // A non-empty SaleDate must match yyyy-MM-dd exactly; anything else makes ParseExact
            // throw a FormatException out of this method.
            if (string.IsNullOrEmpty(invoice.SaleDate))
                openParams.PrintFlags |= 2097152;
            else
                openParams.SaleDate = DateTime.ParseExact(invoice.SaleDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            // A payment date of "0000-00-00" counts as empty, and no time limit is set. Any other
            // non-empty value is passed to the driver as a string without parsing.
            if (!string.IsNullOrEmpty(invoice.PaymentDate) && invoice.PaymentDate != "0000-00-00")
            {
                openParams.PaymentTimeLimit = invoice.PaymentDate;
            }
            openParams.PaymentForm = paymentFormHelper.ToPaymentName(invoice.Receipt.PaymentType);
            result = CheckOperation(fiscalPrinter.InvoiceOpen(openParams));

            // Unlike PrintReceipt, a failed open is not retried.
            if (checkError())
                return ErrorLogger.AndLog(NovitusErrorCode(1101, result));

            // drukuj pozycje
            receiptNotCompleted = PrintInvoiceItems(invoice.Receipt.Items, invoice.Receipt.AsZero);

            // The item's error text stays in PrintInvoiceItems, so the failure is reported by its
            // code alone.
            if (receiptNotCompleted)
            {
                fiscalPrinter.InvoiceCancel();
                return ErrorLogger.AndLog(NovitusErrorCode(122, result));
            }

            
            // EUR handling matches PrintReceipt, except that a bad rate cancels the invoice
            // instead of aborting a receipt.
            decimal totalPaid = invoice.Receipt.TotalPaid;
            if (invoice.Receipt.Currency == "EUR")
            {
                exchangeRate = Config.GetDecimal(invoice.Receipt.ExchangeRate);
                if (exchangeRate <= 0.0M)
                {
                    fiscalPrinter.InvoiceCancel();
                    return ErrorLogger.AndLog(ErrorLogger.AndLog(NovitusErrorCode(123, "NieprawidlowyKursWalutyEUR"), invoice.Receipt.ExchangeRate, exchangeRate));
                }

                fiscalPrinter.PaymentCashEUR((double)exchangeRate,
                    Math.Round((double)invoice.Receipt.TotalGrossPriceInCurrency, 2),
                    Math.Round((double)invoice.Receipt.TotalGrossPriceInCurrency, 2),
                    0,
                    0);

            }
            // The invoice summary gets the same system-number prefixes and QR indexer write as the
            // receipt summary.
            OICFPReceiptSummary summary = fiscalPrinter.CreateInvoiceSummary();

            if (_settings.PrintSystemNumber == SystemNumberType.SystemNumber)
                summary.SystemNumber = invoice.Receipt.SystemNumber;

            if (_settings.PrintSystemNumber == SystemNumberType.BarCode)
                summary.SystemNumber = "#" + invoice.Receipt.SystemNumber;

            if (_settings.PrintSystemNumber == SystemNumberType.QrCode)
            {
                summary.SystemNumber = "@" + invoice.Receipt.SystemNumber;
                fiscalPrinter[0] = invoice.Receipt.SystemNumber;
            }

            decimal amountPaid = Math.Round(invoice.Receipt.TotalPaid, 2, MidpointRounding.AwayFromZero);

            var logger = PaymentFormErrorsLoggerFactory.GetLogger();
            try
            {
                paymentFormHelper.SetPaymentForm(
                    summary.Amounts,
                    invoice.Receipt.PaymentType,
                    totalPaid,
                    amountPaid,
                    invoice.Receipt.Currency,
                    invoice.Receipt.PrinterCurrency,
                    invoice.Receipt.PaymentForm);
                logger.LogInfo(string.Format(LocExtensions.TranslateKey("UstawienieFormyPlatnosciXPowiodloSie"), invoice.Receipt.PaymentType));
            }
            catch (Exception ex)
            {
                logger.LogError(string.Format(LocExtensions.TranslateKey("BladPodczasProbyUstawieniaFormyPlatnosciX")
                    + LocExtensions.TranslateKey("Szczegoly") + ": {1}", invoice.Receipt.PaymentType, ex.FullMessage()));
            }

            paymentFormHelper.SetTotal(summary.Amounts,
                totalPaid,
                invoice.Receipt.Currency,
                invoice.Receipt.PrinterCurrency);

            // The timeout is raised to 60000 for closing and finalizing, and restored afterwards
            // on every path through the rest of the method.
            int oldTimeout = this.fiscalPrinter.Timeout;
            this.fiscalPrinter.Timeout = 60000;
            // Invoices close in two steps: InvoiceCloseEx, then InvoiceFinalize(0) only if closing
            // succeeded. A failure in either step cancels the invoice, and the drawer opens only
            // after both succeed.
            result = CheckOperation(fiscalPrinter.InvoiceCloseEx(summary));

            summary.Amounts.Clear();
            if (checkError())
            {
                fiscalPrinter.InvoiceCancel();
            }
            // sprawdź czy nie ma błędu
            else
            {
                result = CheckOperation(fiscalPrinter.InvoiceFinalize(0));
                if (checkError())
                {
                    fiscalPrinter.InvoiceCancel();
                }
                else
                {
                    fiscalPrinter.OpenDrawer(0); 
                }
            }
            fiscalPrinter.Timeout = oldTimeout;
            // result holds the message from the last step attempted, so the 843 error reports
            // whichever of close or finalize failed.
            if (result != "")
                return ErrorLogger.AndLog(NovitusErrorCode(843, result));

            return ErrorCode.None;
        }

        /// <summary>
        /// Returns true when an item failed to print, and the caller then cancels the invoice.
        /// </summary>
        private bool PrintInvoiceItems(ReceiptItem[] items, bool isVatAsZero)
        {
            string result = string.Empty;

            // One invoice item object is created once and refilled for each item. Every field set
            // below is overwritten on each pass, so no value carries over from the previous item.
            OICFPInvoiceItem invItem = fiscalPrinter.CreateInvoiceItem();

            bool receiptNotCompleted = false;

            bool printRebates = _settings.PrintRebates;

            string symbol = string.Empty;
            string text = string.Empty;

            foreach (ReceiptItem item in items)
            {
                decimal rebateValue = 0.0M;
                if (!printRebates)
                {
                    // As in PrintReceipt, this changes the caller's item, so the item prints
                    // without a discount at PriceGross.
                    item.RebateApplied = false;
                }
                symbol = _settings.GetSymbolByVat(item.Vat, item.VatFree, ForcedVatSymbol);
                text = Config.GetFinalProductName(item, ForcedVatSymbol, base.MaxLineLength, isVatAsZero, _settings.IdentifyReceiptItems);
                if (item.RebateApplied)
                    rebateValue = CalculateRebateForReceiptItem(item);

                invItem.Name = text;
                invItem.Quantity = (double)item.Quantity;
                invItem.QuantityUnit = item.QuantityUnit;
                invItem.TaxRate = symbol;
                // Same rounding as receipt items: the default midpoint rule for the unit price,
                // and away from zero for the line value.
                invItem.Price = (double)Math.Round(!item.RebateApplied ? item.PriceGross : item.PriceGrossBeforeDiscount, 2);
                invItem.Value = (double)Math.Round(!item.RebateApplied 
                    ? item.PriceGross * item.Quantity 
                    : item.PriceGrossBeforeDiscount * item.Quantity, 2, MidpointRounding.AwayFromZero);
                invItem.Discount = (double)rebateValue;
                invItem.DiscountType = OICFPDiscountType.ofpdtCash;



                result = CheckOperation(fiscalPrinter.InvoicePrintItem(invItem));

                // Same suppression as checkError elsewhere. The failing item's message is dropped
                // here, and only the flag is returned.
                if (!PreSettings.AllowDummyPrintersPrinting && result != string.Empty)
                {
                    receiptNotCompleted = true;
                    break;
                }
            }
            return receiptNotCompleted;
        }
    }
}
