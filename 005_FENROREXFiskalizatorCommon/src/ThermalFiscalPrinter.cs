/*
 * Drives a thermal fiscal printer through the AxThermalLib ActiveX control, using the library's
 * structured receipt calls: LBTRSHDR for the header, LBTRSLN for each line and LBTREXIT for the
 * total. InitializePrinter must set comPort before any port call. PrintReceipt optionally prints
 * per-line discounts and keeps a running total of the values sent, which becomes the total's
 * amount. When PreSettings.AllowDummyPrintersPrinting is set, port, header, line and total
 * failures no longer stop the receipt or return an error. Errors become logged ErrorCode values
 * tagged with DriverName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AACE.Localization;
using AxTHERMALLIBLib;
using FENROREX.Fiskalizator.Common.FiscalPrinters;
using FENROREX.Fiskalizator.Common.FiscalPrinters.helpers;
using FENROREX.Fiskalizator.Common.Service;

namespace FENROREX.Fiskalizator.Common
{
	public class ThermalFiscalPrinter : FiscalPrinter
	{
		private readonly Dictionary<int, string> errors;

		private readonly AxThermalLib printer;

		public static readonly string DriverName = "PosnetFiscalPrinter";
		public string comPort = "";
		private char ForcedVatSymbol = '\0';

		public ThermalFiscalPrinter(PrinterSettings settings, bool loadDriver) : base(settings)
		{
			if (loadDriver)
			{
				printer = new AxThermalLib();
				printer.CreateControl();
			}

			// The error table is built locally here; numbers missing from it get the generic
			// translated text in GetError.
			errors = new Dictionary<int, string>();
			errors.Add(-1, LocExtensions.TranslateKey("NieznanyBladDrukarki"));
			errors.Add(-2, LocExtensions.TranslateKey("BladAlokacjiPamieci"));
			errors.Add(-9, LocExtensions.TranslateKey("BladUstawieniaParametrowPortu"));
			errors.Add(-10, LocExtensions.TranslateKey("BladOtwarciaPortu"));
			errors.Add(2, LocExtensions.TranslateKey("BladBajtuKontrolnego"));
			errors.Add(16, LocExtensions.TranslateKey("BlednaNazwaProduktuPustaLubNieprawidlowa"));
			errors.Add(18, LocExtensions.TranslateKey("ProduktZawieralNieprawidlowaStawkeVAT"));
		}

		public override void ForceVatSymbol(char symbol)
		{
			ForcedVatSymbol = symbol;
		}

		public override string GetDriverName()
		{
			return DriverName;
		}

		private string GetPosnetFF(decimal number)
		{
			// The G29 round trip strips trailing zeros, and F2 then writes exactly two decimals
			// with a dot, so 3.000 becomes "3.00". Parse and ToString both use the current
			// culture, so the round trip stays consistent.
			var posnetFixedPoint = decimal.Parse(number.ToString("G29"));
			// TO REMOVE TRAILING ZEROS SO THAT RECEIPT FONTS WOULD BE BOLD (POSNET BUG ?)
			var outString = posnetFixedPoint.ToString("F2");
			outString = outString.Replace(',', '.');
			return outString;
		}

		public override bool SupportsCustomPaymentForm()
		{
			return true;
		}

		private string GetError(int errno)
		{
			string error;
			if (errors.ContainsKey(errno))
				error = errors[errno];
			else
				error = LocExtensions.TranslateKey("NieznanyBladDrukarki");

			return LocExtensions.TranslateKey("NumerBledu") + ": " + errno + Environment.NewLine + LocExtensions.TranslateKey("OpisBledu") + ": " + error;
		}

		private int OpenPort()
		{
			var result = printer.THLOpenPort(comPort);
			if (result == -11) //-11 stands for 'port already opened'
				result = 0;
			return result;
		}

		public void ClosePort()
		{
			printer.THLClosePort();
		}

		[STAThread]
		public override void InitializePrinter()
		{
			comPort = _settings.FiscalPrinterPort;
		}

		public override ErrorCode CashierLogin(string cashierName, string cashName)
		{
			var result = OpenPort();
			if (result != 0)
				return
					ErrorLogger.AndLog(
						ThermalErrorCode((1851),
							LocExtensions.TranslateKey("BladOtwarciaPortuPodczasProbyZalogowaniaKasjera")), result);

			result = printer.LBLOGIN(cashierName, cashName);

			printer.THLClosePort();

			return result == 0 ? ErrorCode.None : ErrorLogger.AndLog(ThermalErrorCode((1852),
				LocExtensions.TranslateKey("WewnetrznyBladDrukarkiPodczasProbyZalogowaniaKasjera") + ": " + result));
		}

		public override ErrorCode CashierLogout(string cashierName, string cashName)
		{
			var result = OpenPort();
			if (result != 0)
				return
					ErrorLogger.AndLog(
						ThermalErrorCode((1851),
							LocExtensions.TranslateKey("BladOtwarciaPortuPodczasProbyWylogowaniaKasjera")), result);

			result = printer.LBLOGOUT(cashierName, cashName);

			printer.THLClosePort();

			return result == 0 ? ErrorCode.None : ErrorLogger.AndLog(ThermalErrorCode((1852),
				LocExtensions.TranslateKey("WewnetrznyBladDrukarkiPodczasProbyWylogowaniaKasjera") + result));
		}

		public override ErrorCode PrintInvoice(Invoice invoice)
		{
			throw new NotSupportedException();
		}

		public override ErrorCode PrintReceipt(Receipt receipt)
		{
			// When this setting is false, discounts are folded into the line price rather than
			// printed as a separate rebate.
			var printRebatesIndividually = _settings.PrintRebates;
			receipt.ResetPaymentType();

			var responsePosnet = "";
			var response = "";
			var found_symbol = "";
			decimal sum;
			sum = default(decimal);
			var result = OpenPort();
			// A port failure is returned only when dummy printing is off; otherwise the method
			// carries on and calls the driver anyway.
			if (result != 0 && ! PreSettings.AllowDummyPrintersPrinting)
				return
					ErrorLogger.AndLog(
						ThermalErrorCode(841,
							LocExtensions.TranslateKey("BladOtwarciaPortuPodczasProbyWydrukuParagonu")), result);

			result = printer.THLCleanComBuf();
			//status
			responsePosnet = printer.THLSendDLE();
			// An ENQ status containing "PAR=1" triggers LBTREXITCAN before the new header is sent.
			response = printer.THLSendENQ();
			if (! string.IsNullOrEmpty(response))
				if (response.Contains("PAR=1"))
					result = printer.LBTREXITCAN(0, "", "", "");


			response = printer.THLSendENQ();
			result = printer.LBTRSHDR(0, 0, "", "", "");
			if (result != 0 && ! PreSettings.AllowDummyPrintersPrinting)
				return
					ErrorLogger.AndLog(
						ThermalErrorCode(841,
							LocExtensions.TranslateKey("BladPodczasProbyWydrukuParagonuKomendaLBTRSHDRNieZwrocilaPrawidlowegoWyniku") + ": " + GetError(result)),
						result);

			byte counter = 1;
			short discountFlag = 0;
			decimal discount;
			discount = default(decimal);
			// The discount value carries over between iterations until it is reassigned, but the
			// running sum counts it only for lines whose discountFlag is 1.
			foreach (var item in receipt.Items)
			{
				//indicates whether the line carries a discount
				discountFlag = 0;
				// For example, 10.00 before the discount and 8.50 after it give discountFlag 1 and
				// a discount of 1.50 per unit.
				if (item.PriceGrossBeforeDiscount > item.PriceGross)
				{
					discountFlag = 1;
					discount = item.PriceGrossBeforeDiscount - item.PriceGross;
				}

				// This overwrites PriceGrossBeforeDiscount on the receipt's own item, so the line
				// is sent at its discounted price with no rebate.
				if (! printRebatesIndividually || receipt.NoVatApplied)
				{
					item.PriceGrossBeforeDiscount = item.PriceGross;
					discountFlag = 0;
					discount = default(decimal);
				}

				found_symbol = _settings.GetSymbolByVat(item.Vat, item.VatFree, ForcedVatSymbol);
				var productName = Config.GetFinalProductName(item, ForcedVatSymbol, MaxLineLength, receipt.AsZero, _settings.IdentifyReceiptItems).Replace('/', ' ');

				// Cancels the receipt already opened by LBTRSHDR and closes the port before returning.
				if (found_symbol == "")
				{
					printer.LBTREXITCAN(0, "", "", "");
					ClosePort();
					return ErrorLogger.AndLog(
						ThermalErrorCode(841,
							LocExtensions.TranslateKey("BladPodczasProbyWydrukuParagonu") + ". " + GetError(18)));
				}

				// The counter is post-incremented, so line numbers start at 1; the line total sent
				// is the pre-discount gross times the quantity, rounded to two places.
				result = printer.LBTRSLN(counter++, discountFlag, 0, productName, GetPosnetFF(item.Quantity),
					found_symbol,
					GetPosnetFF(Math.Round(item.PriceGrossBeforeDiscount, 2)),
					GetPosnetFF(Math.Round(item.PriceGrossBeforeDiscount*item.Quantity, 2)), GetPosnetFF(discount*item.Quantity), "");

				// The total is the sum of the line values as sent: the rounded line gross less the
				// line discount, rounded as GetPosnetFF writes it.
				sum += Math.Round(item.PriceGrossBeforeDiscount*item.Quantity, 2) - (discountFlag == 0 ? 0 : Math.Round(discount*item.Quantity, 2, MidpointRounding.AwayFromZero));

				// A failing line leaves result non-zero, which skips LBTREXIT and reaches the
				// error handling below.
				if (result != 0)
					break;
			}

			// Payment forms are added before the total and regardless of whether every line
			// succeeded.
			var wrapper = ThermalAPIWrapper.Create(printer, OnDeliveryPaymentType);
			wrapper.AddPaymentForm(receipt,PaymentFormErrorsLoggerFactory.GetLogger());

			//total
			if (result == 0)
				result = printer.LBTREXIT(0, 1, 0, "", "#" + receipt.SystemNumber, "", "",
					GetPosnetFF(Math.Round(sum, 2)),
					GetPosnetFF(Math.Round(sum, 2)),
					"");

			// On failure the receipt is cancelled if the printer still reports it open, and the
			// error is returned unless dummy printing is allowed.
			if (result != 0)
			{
				response = printer.THLSendENQ();
				if (!string.IsNullOrEmpty(response) && response.Contains("PAR=1")) 
					if (!PreSettings.AllowDummyPrintersPrinting)
					{
						// The error text comes from LBTREXITCAN's own return value, while the
						// logged detail is the ENQ response.
						var errorToLog = GetError(printer.LBTREXITCAN(0, "", "", ""));
						return
							ErrorLogger.AndLog(
								ThermalErrorCode(841,
									LocExtensions.TranslateKey("BladPodczasProbyWydrukuParagonuFunkcjaTHLSendENQZwrocilaNieprawidlowaWartosc") + ": " + errorToLog), response);
					}
				// This is reached when the printer does not report "PAR=1", or when dummy printing
				// is allowed.
				if (!PreSettings.AllowDummyPrintersPrinting)
					return ErrorLogger.AndLog(ThermalErrorCode(841,
						LocExtensions.TranslateKey("BladPodczasProbyWydrukuParagonu") + ". " + GetError(result)), result);
			}

			// When dummy printing is allowed, line and total failures also end here as success.
			return ErrorCode.None;
		}

		public override ErrorCode TestFiscalPrinterConnection()
		{
			// The open result is ignored; the outcome depends only on THLSendBel, and the port is
			// closed only on the success path.
			OpenPort();

			var result = printer.THLSendBel();

			if (result != 0)
				return ErrorLogger.AndLog(ThermalErrorCode(841,
						LocExtensions.TranslateKey("NieznanyBladDrukarkiWReakcjiNaKomendeTHLSendBel")),
					result);

			ClosePort();
			return ErrorCode.None;
		}

		[STAThread]
		public override void ClosePrinter()
		{
			if (DriverDisposed) return;
			// The printer is null when it was constructed with loadDriver false, so only the
			// disposed flag is set in that case.
			if (printer != null)
			{
				ClosePort();
				printer.Dispose();
			}
			DriverDisposed = true;
		}

		public override ErrorCode OpenDrawer()
		{
			OpenPort();
			// Opening the drawer sends the same THLSendBel command that the connection test uses.
			var result = printer.THLSendBel();

			if (result != 0)
				return
					ErrorLogger.AndLog(
						ThermalErrorCode(841,
							LocExtensions.TranslateKey("NieznanyBladDrukarkiPodczasProbyOtwarciaSzuflady")),
						result);

			ClosePort();
			return ErrorCode.None;
		}

		public ErrorCode ThermalErrorCode(int errorCode, string errorMessage)
		{
			// Wraps a code and message with DriverName so that logs show which driver failed.
			return new ErrorCode(errorCode, errorMessage, DriverName);
		}
	}
}
