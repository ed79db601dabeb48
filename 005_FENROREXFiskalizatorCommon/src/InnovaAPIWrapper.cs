/*
 * Drives an Innova fiscal printer through the innovax COM object, one receipt at a time. PrintLine
 * opens the port and sends the header on the first item, then sends each item while keeping the
 * item count and gross sum in fields. SetPaymentForm registers the payment, and CloseReceipt sends
 * pay-in, change, system number and the closing total, opens the drawer and resets both fields.
 * The connection check, the beep and drawer opening each open and close the port themselves. When
 * dummy printing is allowed, no COM object is created and the receipt methods return without
 * reaching the printer.
 */
using System;
using System.Collections.Generic;
using innovax;
using System.IO;
using System.Windows.Forms;
using AACE.Localization;
using FENROREX.Fiskalizator.Common.Service;
using FENROREX.Fiskalizator.Common.FiscalPrinters;
using FENROREX.Fiskalizator.Common;

namespace FENROREX.Fiskalizator.Common
{
    public class InnovaAPIWrapper : IDisposable
    {
        private PrinterSettings _settings;
        private printer p;
        /// <summary>
        /// '\0' means no forced symbol; the value is passed on to the settings' VAT symbol lookup
        /// for each item.
        /// </summary>
        private char forcedVatSymbol = '\0';
        public void ForceVatSymbol(char symbol)
        {
            forcedVatSymbol = symbol;
        }

        public bool Constructed = false;
        private string port = "";
        /// <summary>
        /// Items sent for the current receipt; zero means the next PrintLine sends the header
        /// first.
        /// </summary>
        private int lines = 0;
        /// <summary>
        /// Gross total of the current receipt, which CloseReceipt uses for the change and the
        /// closing amount.
        /// </summary>
        private decimal sum = 0;

        /// <summary>
        /// Tworzy nowe Api (ukleda strone z drukarka).
        /// </summary>
        public InnovaAPIWrapper(string port, PrinterSettings settings)
        {
            // Dummy mode keeps port and settings without a null check or a COM object, so
            // Constructed stays false.
            if (PreSettings.AllowDummyPrintersPrinting)
            {
                this.port = port;
                _settings = settings;
            }
            else
            {
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }

                _settings = settings;

                try
                {
                    // Constructed is set only once the COM object exists.
                    p = new innovax.printerClass();
                    Constructed = true;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    var dialogResult =
                        MessageBox.Show(null,
                            "NieMoznaZainicjowacSterownikaDrukarekInnova".TranslateKey() +
                            "PrawdopodobnieNieJestOnWlasciwieZainstalowanyCzyZainstalowacSterownikTeraz".TranslateKey(),
                            "InicjalizacjaSterownika".TranslateKey(), MessageBoxButtons.YesNo);
                    // Either answer returns with Constructed false and the port unset; Yes only
                    // starts the installer from the Drivers folder beside the application, without
                    // waiting for it.
                    if (dialogResult == DialogResult.No || dialogResult == DialogResult.None)
                    {
                        EventLogger.Log.WriteError(e.FullMessage(), EventLogger.Log.PanelEventCodes.DRIVER_INIT);
                        return;
                    }
                    var processInfo = new System.Diagnostics.ProcessStartInfo();
                    processInfo.FileName = Application.StartupPath + "\\Drivers\\setup_innovax.exe";
                    var process = System.Diagnostics.Process.Start(processInfo);
                    EventLogger.Log.WriteWarning("User installed innova drivers", EventLogger.Log.PanelEventCodes.USER);
                    return;
                }

                this.port = port;

                SetDebugMode(p);
            }
        }

        private void SetDebugMode(printer p)
        {
            if (Config.PrinterDebug)
            {
                // With printer debugging on, the driver logs to INNOVA.txt beside the executable.
                p.LogFileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\INNOVA.txt";
            }
        }

        /// <summary>
        /// Przechodzi i do FPP. Obsługa wymiany.
        /// Zmienia poprawnie formÄ płatnoĹci.
        /// </summary>
        /// <param name="PaymentName">Nazwa formy płatnoĹci(tylko w przypadku gdy PaymentType == Other)</param>
        /// <param name="type">Rodzaj formy płatnoĹci.</param>
        /// <param name="value">Kwota do zapłaty</param>
        /// <returns>Zwraca false, gdy pierwsza metoda zwróci false;</returns>
        public KeyValuePair<bool, string> SetPaymentForm(string PaymentName, PaymentType type, double value)
        {
            var paymentFormOptions = new InnovaPaymentForms(_settings.OnDeliveryPayment);
            int paymentFormId = paymentFormOptions.ToInt(type);      //Rodzaj formy płatnoĹci
            string paymentFormName = paymentFormOptions.ToPaymentName(type);
            // A caller's name replaces the mapped one only for PaymentType.Other, and names over
            // 20 characters are cut to 20.
            if (type == PaymentType.Other && !string.IsNullOrEmpty(PaymentName))
            {
                paymentFormName = PaymentName;
                if (paymentFormName.Length + 5 > 24) paymentFormName = paymentFormName.Substring(0, 20);
            }

            ILogger logger = PaymentFormErrorsLoggerFactory.GetLogger();
            logger.LogFormat("InnovaDodatkoweInfoNtFormyPlatnosciXX".TranslateKey(), type, paymentFormName);

            string errorMessage = "";
            if (!PreSettings.AllowDummyPrintersPrinting)
            {
                // TRpfn is called only with a real printer and answers an empty message when the
                // form is accepted; dummy mode falls through to a false result with an empty
                // message.
                errorMessage = p.TRpfn(0, paymentFormId, 0, (double)value, paymentFormName);
                if (string.IsNullOrEmpty(errorMessage)) return new KeyValuePair<bool, string>(true, null);
            }

            return new KeyValuePair<bool, string>(false, errorMessage);
        }

        public void Dispose()
        {
            // Closes the port before calling the driver's Close.
            p.OpenPort(false);
            p.Close();
        }

        /// <summary>
        /// Metoda zwraca pusty receipt_tet, jeĹli wszystko poszlo dobrze.
        /// A gdy Error Code nie jest pusty, wtedy sprawdza, ktory bil¨d wyskoczyl i zwraca jego ErrorCode.
        /// </summary>
        public string CheckPrinterConnection(bool Beep)
        {
            // Each check sets the port before opening it; an empty string means success, and a
            // translated message means failure.
            p.ComPort = port;

            if (!p.OpenPort(true)) return "ProblemPodczasKomunikacjiZDrukarka".TranslateKey();
            else if (p.DLEread() < 0) return "BladKomunikacjiZDrukarkaDLE1".TranslateKey();

            bool DLE = true;
            // With Beep the bell is sent and the link counts as working; otherwise the driver's
            // DLE flag decides.
            if (Beep) p.BEL();
            else DLE = p.DLE;
            p.OpenPort(false);

            if (DLE) return "";
            else return "ProblemPodczasKomunikacjiZDrukarka".TranslateKey();
        }
        
        private int GetVatSymbol(string str)
        {
            // Gives the character code of a one-character symbol and 0 for anything else, which
            // PrintLine treats as an unusable VAT symbol.
            if (str == null || str.Length != 1)
            {
                return 0;
            }

            var tc = str.ToCharArray();
            var c = tc[0];
            var d = (int)c;
            return d;
        }
        /// <summary>
        /// Testuje połączenie FPP z komputerem. (wysyÄa dĹwiÄk)
        /// </summary>
        public bool Beep()
        {
            // Returns false if opening or closing the port fails; Close runs only after both
            // succeed.
            p.ComPort = port;
            if (!p.OpenPort(true))
            {
                return false;
            }
            p.BEL();
            if (!p.OpenPort(false))
            {
                return false;
            }
            p.Close();
            return true;
        }

        /// <summary>
        /// Wypisuje na wydruk produkty.
        /// </summary>
        /// <param name="item">Produkt do wypisania.</param>
        /// <returns>Zwraca kwotę zapłaconą przez klienta, gdy coś sie nie uda - zwraca -1</returns>
        public decimal PrintLine(Receipt receipt,  ReceiptItem item, int maxLineLength)
        {
            // Writes into the caller's item: with rebates off or no VAT applied, the pre-discount
            // price is set to the gross price, so no rebate is sent.
            if (!_settings.PrintRebates || receipt.NoVatApplied)
            {
                item.PriceGrossBeforeDiscount = item.PriceGross;
            }

            // Per-unit rebate, clamped at zero; rebateOrAddition 1 marks a line with a rebate.
            decimal rebateSum = item.PriceGrossBeforeDiscount - item.PriceGross;
            if (rebateSum < 0)
            {
                rebateSum = 0;
            }

            int rebateOrAddition = 0;
            if (rebateSum > 0)
            {
                rebateOrAddition = 1;
            }
            if (PreSettings.AllowDummyPrintersPrinting)
            {
                // Dummy mode returns before the VAT check and leaves the sum untouched.
                return item.PriceGross;
            }

            int vat = GetVatSymbol(_settings.GetSymbolByVat(item.Vat, item.VatFree, forcedVatSymbol));
            string name = Config.GetFinalProductName(item, forcedVatSymbol, maxLineLength, false, _settings.IdentifyReceiptItems, 0);
            // The first item of a receipt opens the port and sends the header.
            if (lines == 0)
            {
                p.ComPort = port;
                p.OpenPort(true);
                p.LBTRSHDR(0);
            }
            // Added before the VAT check; a cancelled receipt resets the count and the sum.
            sum += item.PriceGross * item.Quantity;

            if (vat == 0)
            {
                // An unusable VAT symbol cancels the whole transaction, closes the port and clears
                // the count and sum, so the next PrintLine starts a fresh receipt; the -1 return
                // tells the caller.
                p.CANCELTR();
                p.OpenPort(false);
                lines = 0;
                sum = 0;
                return -1;
            }

            // Items are numbered from 1, and the pre-discount unit price is sent with the discount
            // for the whole quantity. For example, 10.00 before and 8.50 after at quantity 2 sends
            // 10.00 with 3.00 off and adds 17.00 to sum.
            p.LBTRSLN(++lines, rebateOrAddition, name, (double)item.Quantity, vat, (double)item.PriceGrossBeforeDiscount, (double)(rebateSum * item.Quantity));
            return item.PriceGross;
        }

        /// <summary>
        /// Metoda zamyka wydruk.
        /// </summary>
        public void CloseReceipt(double TotalPaid, string SystemNumber, string CashierName)
        {
            if (PreSettings.AllowDummyPrintersPrinting)
            {
                return;
            }
            p.TRpayIn(0, TotalPaid, "PayIn");
            // Change is TotalPaid minus sum, so 50.00 paid on 17.00 gives 33.00.
            p.TRrest(0, TotalPaid - (double)sum, "Rest");
            p.TRsystemNumber(0, SystemNumber);
            p.LBTRXEND1((double)sum);
            p.LBDSPdrawer();
            // The next receipt starts with its own header and sum.
            lines = 0;
            sum = 0;
        }

        public int OpenDrawer(out ErrorCode error)
        {
            // Returns the driver's drawer result, or -1 when the port does not open; error becomes
            // 156 on a failed open, 157 on a failed close, and ErrorCode.None otherwise.
            int returnValue = -1;
            p.ComPort = port;
            if (!p.OpenPort(true))
            {
                error = ErrorLogger.AndLog(new ErrorCode(156, "MetodaInnovaxPrinterOpenPortTrueZwrocilaWartoscFalse".TranslateKey(), ""));
                return returnValue;
            }
            returnValue = p.LBDSPdrawer();

            if (!p.OpenPort(false))
            {
                error = ErrorLogger.AndLog(new ErrorCode(157, "MetodaInnovaxPrinterOpenPortTrueZwrocilaWartoscFalse".TranslateKey(), ""));
                return returnValue;
            }
            p.Close();

            error = ErrorCode.None;
            return returnValue;
        }
    }
}
