/*
 * Prints fiscal receipts on a serial thermal printer through the library control held in the
 * printer field, and turns printer and library result codes into translated ErrorCode values.
 * InitializePrinter has to run first, because it copies the port name that OpenPort uses; until
 * then the port name is empty. PrintReceipt opens the port, cancels any receipt left open, sends a
 * header, then one text frame per item and a closing frame. After each frame it reads the
 * printer's reply and parses an error number from it. Payment forms are added only when every step
 * returned 0, and the port is closed before the method returns.
 */
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.FiscalPrinters;
using FENROREX.Fiskalizator.Common.FiscalPrinters.helpers;
using FENROREX.Fiskalizator.Common.Service;
using System;
using System.Collections.Generic;

namespace FENROREX.Fiskalizator.Common
{
    public class TorellDuoFiscalPrinter2 : FiscalPrinter
    {
        // Variables
        private readonly Dictionary<int, string> errors;

        private readonly AxTHERMALLIBLib.AxThermalLib printer;
        private string comPort = string.Empty;
        /// <summary>
        /// Starts as '\0' and is changed only by ForceVatSymbol. It is passed unchanged to the VAT
        /// symbol lookup and the product name builder for every receipt item.
        /// </summary>
        private char ForcedVatSymbol = '\0';

        public TorellDuoFiscalPrinter2(PrinterSettings settings) : base(settings)
        {
            printer = new AxTHERMALLIBLib.AxThermalLib();
            errors = GetPosnetThermallLibErrorList();
        }

        public override string GetDriverName()
        {
            // Returns the static DriverName, the same name that TorelDupErrorCode puts into every
            // ErrorCode this class creates.
            return DriverName;
        }

        public override void ForceVatSymbol(char symbol)
        {
            ForcedVatSymbol = symbol;
        }

        // Functions

        private string GetError(int errno)
        {
            // Numbers missing from the table fall back to the generic unknown-error text, but the
            // number itself still appears in the output.
            string str = "NieznanyBladDrukarki".TranslateKey();
            if (errors.ContainsKey(errno))
            {
                str = errors[errno];
            }
            // Result has two lines, error number then description, for example for 18 the number
            // line followed by the text registered under 0x12.
            return $"{"NumerBledu".TranslateKey()}: {errno}{Environment.NewLine}{"OpisBledu".TranslateKey()}: {str}";
        }


        public override bool SupportsCustomPaymentForm()
        {
            return true;
        }


        private int OpenPort()
        {
            // Uses the port name stored by InitializePrinter, so calling this earlier passes an
            // empty string.
            int num = printer.THLOpenPort(comPort);
            // A result of -11 is turned into 0, so callers carry on as if the port had opened;
            // every other nonzero value is returned as an error.
            if (num == -11)
            {
                num = 0;
            }
            return num;
        }

        public override void InitializePrinter()
        {
            comPort = _settings.FiscalPrinterPort;
        }

        public bool CheckPrinter()
        {
            // The port is closed only when it opened, and both results decide the return value.
            int num = OpenPort();
            if (num == 0) num = printer.THLClosePort();
            return num == 0;
        }


        public override ErrorCode PrintInvoice(Invoice invoice)
        {
            // Invoices are not handled by this driver; callers get an exception rather than an
            // ErrorCode.
            throw new NotSupportedException();
        }

        public override ErrorCode PrintReceipt(Receipt receipt)
        {
            string CR = '\r'.ToString();
            receipt.ResetPaymentType();
            string empty = string.Empty;
            string nazwa_artykulu = string.Empty;
            string n_stawki = string.Empty;
            string s_stawki = string.Empty;
            // Running sum of price times quantity for all sent items; it is rounded only once,
            // when the closing frame is built.
            decimal num = 0m;
            // Each later step runs only while num2 stays 0; the first nonzero value skips the
            // remaining steps and reaches the error branch at the end.
            int num2 = OpenPort();
            if (num2 == 0)
            {
                // The buffer is cleared and any receipt still open on the printer is cancelled
                // before the new header is sent, so the items cannot land on an earlier receipt.
                num2 = printer.THLCleanComBuf();
                CancelReceiptIfOpen();
                num2 = printer.LBTRSHDR(0, 1, "#" + receipt.SystemNumber, "", "");
                // If the header call fails, no items are sent and the method goes straight to the
                // shared error branch below.
                if (num2 == 0)
                {
                    // Item line number sent in each frame, starting at 1 and increased only after
                    // the printer accepts an item.
                    byte b = 1;
                    string empty2 = string.Empty;
                    foreach (ReceiptItem receiptItem in receipt.Items)
                    {
                        s_stawki = _settings.GetSymbolByVat(receiptItem.Vat, receiptItem.VatFree, ForcedVatSymbol);
                        // Slashes in the name are replaced by spaces because '/' separates the
                        // symbol and price fields in the item frame.
                        empty2 = Config.GetFinalProductName(receiptItem, ForcedVatSymbol, MaxLineLength, receipt.AsZero, _settings.IdentifyReceiptItems, 0).Replace('/', ' ');
                        // An empty VAT symbol rejects the whole receipt: the open receipt is
                        // cancelled, the port closed and code 842 returned, with the text stored
                        // for 18 attached for the log.
                        if (s_stawki == "")
                        {
                            CancelReceiptIfOpen();
                            empty = GetError(18);
                            printer.THLClosePort();
                            return ErrorLogger.AndLog(TorelDupErrorCode(842, "FiskalizatorError_842".TranslateKey()), receiptItem, empty);
                        }
                        decimal priceGross = receiptItem.PriceGross;
                        // The unit price is rounded to two places before it is used for the sent
                        // price, the line value and the running total.
                        priceGross = decimal.Round(priceGross, 2);
                        num += (priceGross * receiptItem.Quantity);
                        string str3 = priceGross.ToString();
                        str3 = str3.Replace(',', '.');
                        // decimal.Round rounds to even by default, so a line of 0.33 × 0.5 = 0.165
                        // is sent as 0.16.
                        decimal num4 = decimal.Round(priceGross * receiptItem.Quantity, 2);
                        string str4 = num4.ToString();
                        str4 = str4.Replace(',', '.');
                        // ToString follows the current culture, so a comma decimal separator
                        // becomes '.', as with the prices.
                        string str5 = receiptItem.Quantity.ToString().Replace(',', '.');
                        // Item frame: line number, "$l", name CR, quantity CR, then "symbol/unit
                        // price/line gross/". Example for line 2: "2$lMilk<CR>3<CR>A/1.50/4.50/".
                        // The quantity gets a '.' separator like the prices.
                        string str6 = b + "$l";
                        str6 = str6 + empty2 + CR;
                        str6 = str6 + str5 + CR;
                        str6 = str6 + s_stawki + "/";
                        str6 = str6 + str3 + "/";
                        str6 = str6 + str4 + "/";
                        // A failed send stops at once: the receipt is cancelled, the port closed
                        // and 0x349 returned with the library error text.
                        num2 = printer.THLSend(str6, 1, 1);
                        if (num2 != 0)
                        {
                            empty = GetError(num2);
                            CancelReceiptIfOpen();
                            printer.THLClosePort();
                            return ErrorLogger.AndLog(TorelDupErrorCode(0x349, "WystapilNieoczekiwanyBladPodczasProbyWydrukuParagonu".TranslateKey() + ": " + empty), num2, receipt);
                        }
                        string pResponse = printer.THLReceive();
                        // A send that went through can still be refused by the printer. The error
                        // number is read from the reply, and a nonzero value ends the loop and
                        // falls through to the shared error branch.
                        num2 = getErrorCodeFromResponse(pResponse);
                        if (num2 != 0)
                        {
                            break;
                        }
                        b++;
                    }
                    if (num2 == 0)
                    {
                        // The total comes from the unrounded running sum, so it can differ from
                        // the sum of the sent line values. Two lines of 0.165 are sent as 0.16
                        // each (0.32), but the total is Round(0.33) = 0.33.
                        string str9 = Math.Round(num, 2).ToString();
                        str9 = str9.Replace(',', '.');
                        string str11 = str9;
                        string naz_kasjera = receipt.CashierName;
                        if (naz_kasjera.Length > 0x1c)
                        {
                            naz_kasjera = naz_kasjera.Substring(0, 0x1c);
                        }
                        // Closing frame sends the same rounded total in both fields; a total of
                        // 4.50 gives "1;0;0$e<CR>4.50/4.50/".
                        string str12 = "1;0;0$e" + CR;
                        str12 = str12 + str11 + "/" + str9 + "/";
                        num2 = printer.THLSend(str12, 1, 1);
                        // A failed closing send is handled like a failed item send: cancel, close
                        // the port, return 0x349.
                        if (num2 != 0)
                        {
                            empty = GetError(num2);
                            CancelReceiptIfOpen();
                            printer.THLClosePort();
                            return ErrorLogger.AndLog(
                                TorelDupErrorCode(0x349, "WystapilNieoczekiwanyBladPodczasProbyWydrukuParagonu." + empty),
                                "FunkcjaTHLSendZwrocilaNieprawidlowaWartosc".TranslateKey(),
                                str12, num2);
                        }
                        string str13 = printer.THLReceive();
                        num2 = getErrorCodeFromResponse(str13);
                    }
                }
            }
            // This branch is also reached when OpenPort or the header call failed. In that case
            // the cancel and close calls below run on a port that may never have opened.
            if (num2 == 0)
            {
                // Payment forms are added only after the closing frame reply parsed as 0. The port
                // is still open at this point and is closed just afterwards.
                ThermalAPIWrapper
                    .Create(printer, OnDeliveryPaymentType)
                    .AddPaymentForm(receipt, PaymentFormErrorsLoggerFactory.GetLogger());
            }
            else
            {
                // A receipt that failed partway is cancelled here and its error returned.
                CancelReceiptIfOpen();
                empty = GetError(num2);
            }
            // Every path that reaches this point closes the port once; the early returns above
            // close it themselves.
            printer.THLClosePort();
            // Success returns ErrorCode.None. Otherwise 0x349 is returned with the text for the
            // last nonzero num2, which may be a library code or a number parsed from a reply.
            return num2 == 0
                ? ErrorCode.None
                : ErrorLogger.AndLog(TorelDupErrorCode(0x349, "WystapilNieoczekiwanyBladPodczasProbyWydrukuParagonu".TranslateKey() + ": " + empty), num2, receipt);
        }

        public override ErrorCode TestFiscalPrinterConnection()
        {
            // Always reports success without contacting the printer; CheckPrinter is the method
            // that really opens and closes the port.
            return ErrorCode.None;
        }



        public override void ClosePrinter()
        {
            // DriverDisposed makes repeated calls harmless: the control is disposed only on the
            // first call.
            if (DriverDisposed) return;
            printer.Dispose();
            DriverDisposed = true;
        }

        /// <summary>
        /// Reads the number between the first 'P' and the first '#' of a reply. For "B001P018#",
        /// 'P' is at 4 so reading starts at 5, '#' is at 8, and "018" gives 18.
        /// </summary>
        private int getErrorCodeFromResponse(string response)
        {
            int num = 0;
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    // IndexOf returns -1 when there is no 'P', and the increment turns that into
                    // 0. That is why the check below tests index > 0.
                    int index = response.IndexOf('P');
                    index++;
                    int num3 = response.IndexOf('#');
                    //PTF zwraca BxxxPxxx# lub Pxxx#
                    if ((index > 0) && (num3 > 0))
                    {
                        int length = num3 - index;
                        // If '#' comes before the digits, or right after 'P', the length is zero
                        // or negative and the method returns 0.
                        if (length > 0)
                        {
                            string str = response.Substring(index, length);
                            if (!string.IsNullOrEmpty(str))
                            {
                                num = int.Parse(str);
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception while parsing, for example letters between 'P' and '#',
                    // returns 0x12d, which the error table maps to a reply interpretation error.
                    return 0x12d;
                }
            }
            else
            {
                // A null or empty reply is reported as -20, which the error table maps to no
                // response from the printer.
                return -20;
            }
            return num;
        }

        private void CancelReceiptIfOpen()
        {
            // Queries the printer status. Only a reply containing "PAR=1" triggers the cancel
            // call, and a null or empty reply leaves everything unchanged.
            string eENQResult = printer.THLSendENQ();
            if (!string.IsNullOrEmpty(eENQResult))
            {
                if (eENQResult.Contains("PAR=1"))
                {
                    printer.LBTREXITCAN(0, "", "", "");
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary and translates all texts at each call. Dictionary.Add throws on
        /// a repeated key, so every number may appear only once. Negative keys are library results
        /// and positive keys are numbers parsed from printer replies.
        /// </summary>
        public static Dictionary<int, string> GetPosnetThermallLibErrorList()
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            dictionary.Add(-1, "NieznanyBladDrukarki".TranslateKey() + ".");
            dictionary.Add(-2, "BladAlokacjiPamieci".TranslateKey() + ".");
            dictionary.Add(-3, "BladUtworzeniaPliku".TranslateKey() + ".");
            dictionary.Add(-4, "BladRozpoczeciaZapisuDoPortuKomunikacyjnego".TranslateKey() + ".");
            dictionary.Add(-5, "BladOdczytuZPliku".TranslateKey() + ".");
            dictionary.Add(-6, "BladOdczytuZPortuKomunikacyjnego".TranslateKey() + ".");
            dictionary.Add(-7, "BladZapisuDoPliku".TranslateKey() + ".");
            dictionary.Add(-8, "BladZapisuDoPortuKomunikacyjnego".TranslateKey() + ".");
            dictionary.Add(-9, "BladUstawieniaParametrowPortu".TranslateKey() + ".");
            dictionary.Add(-10, "BladOtwarciaPortuSzeregowego".TranslateKey() + ".");
            dictionary.Add(-11, "BladOtwarciaPortuSzeregowego".TranslateKey() + ".");
            dictionary.Add(-20, "BrakOdpowiedziPrzezDrukarke".TranslateKey() + ".");
            dictionary.Add(-30, "BlednaWartoscParametruPs".TranslateKey() + ".");
            dictionary.Add(-31, "PrzekroczonaLiczbaUzytychFormPlatnosci".TranslateKey() + ".");
            dictionary.Add(-32, "PrzekroczonaLiczbaUzytychKaucjiPobranych".TranslateKey() + ".");
            dictionary.Add(-33, "PrzekroczonaLiczbaUzytychKaucjiZwroconych".TranslateKey() + ".");
            dictionary.Add(-34, "BlednaWartoscTypuRabatu".TranslateKey() + ".");
            dictionary.Add(-35, "PrzekroczonaLiczbaUzytychKartPlatnosci".TranslateKey() + ".");
            dictionary.Add(-36, "PrzekroczonaLiczbaUzytychCzekow".TranslateKey() + ".");
            dictionary.Add(-37, "PrzekroczonaLiczbaUzytychBonow".TranslateKey() + ".");
            dictionary.Add(-38, "PrzekroczonaLiczbaUzytychLiniiDodatkowych".TranslateKey() + ".");
            dictionary.Add(1, "NieZainicjalizowanyZegarRTC".TranslateKey() + ".");
            dictionary.Add(2, "BladBajtuKontrolnego".TranslateKey() + ".");
            dictionary.Add(3, "BlednaIloscParametrow".TranslateKey() + ".");
            dictionary.Add(4, "BladDanych".TranslateKey() + ".");
            dictionary.Add(5, "BladZapisuLubOdczytuZegaraRTC".TranslateKey() + ".");
            dictionary.Add(6, "BladOdczytuTotalizerowBladPodczasOperacjiOdczytuZPamieciFiskalnej".TranslateKey() + ".");
            dictionary.Add(7, "BladDatyAktualnaDataJestWczesniejszaOdDatyOstatniegoZapisuWPamieciFiskalnej".TranslateKey() + ".");
            dictionary.Add(8, "BladOperacjiNiezeroweTotalizery".TranslateKey() + ".");
            dictionary.Add(9, "BlednaOperacjaWejsciaWyjsciaNieUsunietaZworaSerwisowaLubNiePrzeslanaBazaTowarowa".TranslateKey() + ".");
            dictionary.Add(11, "BladProgramowaniaStawekPTU".TranslateKey() + ".");
            dictionary.Add(12, "BlednyNaglowekZbytDlugiLubPusty".TranslateKey() + ".");
            dictionary.Add(13, "ProbaFiskalizacjiUrzadzeniaWTrybieFiskalnym".TranslateKey() + ".");
            dictionary.Add(0x10, "BlednaNazwaProduktuPustaLubZaDluga".TranslateKey() + ".");
            dictionary.Add(0x11, "BledneOznaczenieIlosciProduktuPusteLubZaDlugie".TranslateKey() + ".");
            dictionary.Add(0x12, "ProduktZawieralNieprawidlowaStawkeVATProbaSprzedazyWStawceNieaktywnejLubProbaSrzedazyProduktuZablokowanego".TranslateKey() + ".");
            dictionary.Add(0x13, "BlednaWartoscCenaProduktu".TranslateKey() + ".");
            dictionary.Add(20, "Błędna wartość brutto lub rabat produktu".TranslateKey() + ".");
            dictionary.Add(0x15, "SekwencjaOdebranaPrzezDrukarkePrzyWylaczonymTrybieTransakcji".TranslateKey() + ".");
            dictionary.Add(0x16, "BladOperacjiStorno".TranslateKey());
            dictionary.Add(0x17, "ZakonczenieTransakcjiBezSprzedazy".TranslateKey() + ".");
            dictionary.Add(0x19, "BlednyKodTerminlaLubKasjera".TranslateKey() + ".");
            dictionary.Add(0x1a, "BladKwotyWplata".TranslateKey() + ".");
            dictionary.Add(0x1b, "BlednaSumaCalkowitaLubBlednaKwotaRabatu".TranslateKey() + ".");
            dictionary.Add(0x1c, "PrzepelnienieTotalizera".TranslateKey() + ".");
            dictionary.Add(0x1d, "NieprawidloweZadanieZakonczeniaTrybuTransakcjiWMomencieKiedyNieZostalOnJeszczeWlaczony".TranslateKey() + ".");
            dictionary.Add(30, "BladKwotyWplata".TranslateKey() + ".");
            dictionary.Add(0x1f, "NadmiarDodawaniaPrzekroczonyZostalZakresGotowkiWKasie".TranslateKey() + ".");
            dictionary.Add(0x20, "WartoscPoOdjeciuStajeSieUjemna".TranslateKey() + ".");
            dictionary.Add(0x21, "BladJednejZNazwZmianaKasjerNumerKaucja".TranslateKey() + ".");
            dictionary.Add(0x22, "BladJednejZKwotLubPozostalychNapisow".TranslateKey() + ".");
            dictionary.Add(0x23, "ZerowyStanTotalizerow".TranslateKey() + ".");
            dictionary.Add(0x24, "JuzIstniejeZapisOTejDacie".TranslateKey() + ".");
            dictionary.Add(0x25, "OperacjaZostalaPrzerwazZKlawiaturyPrzedRozpoczeciemDrukowania".TranslateKey() + ".");
            dictionary.Add(0x26, "BlednaNazwaProduktu".TranslateKey() + ".");
            dictionary.Add(0x27, "BladOznaczeniaPTU".TranslateKey() + ".");
            dictionary.Add(40, "BrakNaglowkaWPamieciRAM".TranslateKey());
            dictionary.Add(0x29, "BlednyNapisNumer_kasyZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x2a, "BlednyNapisNumer_kasjeraZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x2b, "BlednyNapisNumer_parZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x2c, "BlednyNapisKontrahentZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x2d, "BlednyNapisTerminalZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x2e, "BlednyNapisNazwa_kartyZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x2f, "BlednyNapisNumer_kartyZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x30, "BlednyNapisData_mZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x31, "BlednyNapisData_rZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(50, "BlednyNapisKod_autoryzZbytDlugiLubZawieraNieprawidloweZnaki".TranslateKey() + ".");
            dictionary.Add(0x33, "BladWartosciKwota".TranslateKey() + ".");
            dictionary.Add(0x52, "PrzekrocznaLiczbaProgramowaniaKodowAutoryzacyjnychPrzezRS".TranslateKey() + ".");
            dictionary.Add(0x53, "ZlaWartoscKaucjiPrzeslanejWZmiennejZ".TranslateKey());
            dictionary.Add(0x54, "ZostalaPrzekroczonaLiczbaWyslanychNapisowNaWyswietlacz".TranslateKey() + ".");
            dictionary.Add(90, "OperacjaTylkoZKaucjamiNieMoznaWyslacProduktow".TranslateKey() + ".");
            dictionary.Add(0x5b, "ZostalaWyslanaJuzFormaPlatnosciNieMoznaWyslacJuzProduktow".TranslateKey() + ".");
            dictionary.Add(0x5c, "NastapiloPrzepelnienieBazyProduktow".TranslateKey() + ".");
            dictionary.Add(0x5d, "BladAnulowaniaFormyPlatnosci".TranslateKey() + ".");
            dictionary.Add(0x12d, "BladInterpretacjiOdpowiedziZwroconejPrzezDrukarke".TranslateKey() + ".");
            return dictionary;
        }

        public override ErrorCode OpenDrawer()
        {
            return ErrorCode.None;
        }

        /// <summary>
        /// Wraps a number and message into an ErrorCode tagged with DriverName; PrintReceipt uses
        /// it for every error it returns.
        /// </summary>
        public ErrorCode TorelDupErrorCode(int errorCode, string errorMessage)
        {
            return new ErrorCode(errorCode, errorMessage, DriverName);
        }

        /// <summary>
        /// Returned by GetDriverName and attached to every ErrorCode created by TorelDupErrorCode.
        /// </summary>
        public static readonly string DriverName = "TorellDuo2FiscalPrinter";

    }
}
