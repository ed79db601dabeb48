/*
 * Drives a thermal fiscal printer through the AxThermalLib ActiveX control to print receipts and
 * to log cashiers in and out. InitializePrinter must run first, because it copies the port name
 * from settings into ComPort, which OpenPort uses. Most operations open the port, make their
 * driver calls and then close the port. PrintReceipt sends a header, then each item and the total
 * as raw text commands, parses each reply for an error number, and finally adds payment forms.
 * Failures become ErrorCode values tagged with DriverName and logged through ErrorLogger.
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
	public class OldThermalFiscalPrinter : FiscalPrinter
	{
		private string ComPort;
		/// <summary>
		/// Maps driver error numbers to message text, taken from the list shared with
		/// TorellDuoFiscalPrinter2; GetError falls back to a generic text when a number is absent.
		/// </summary>
		private readonly Dictionary<int, string> errors;
		private readonly AxThermalLib printer;
		public static readonly string DriverName = "OldPosnetFiscalPrinter";
		/// <summary>
		/// '\0' by default; the value is passed unchanged to GetSymbolByVat and
		/// GetFinalProductName, and ForceVatSymbol replaces it.
		/// </summary>
		private char ForcedVatSymbol = '\0';

		public OldThermalFiscalPrinter(PrinterSettings settings, bool loadDriver) : base(settings)
		{
			if (loadDriver)
			{
				// The control exists only when loadDriver is true; CreateControl forces it to be
				// created before any driver call is made.
				printer = new AxThermalLib();
				printer.CreateControl();
			}

			errors = TorellDuoFiscalPrinter2.GetPosnetThermallLibErrorList();
		}

		public override void ForceVatSymbol(char symbol)
		{
			ForcedVatSymbol = symbol;
		}

		public override string GetDriverName()
		{
			return DriverName;
		}

		private string GetError(int errno)
		{
			var error = LocExtensions.TranslateKey("NieznanyBladDrukarki") + DriverName;
			if (errors.ContainsKey(errno)) error = errors[errno];
			// Builds two translated lines, the error number and then its description, separated by
			// Environment.NewLine.
			return LocExtensions.TranslateKey("NumerBledu") + ": " + errno + Environment.NewLine + LocExtensions.TranslateKey("OpisBledu") + ": " + error;
		}

		/// <summary>
		/// Returns 0 both when the port opens and when it was already open, so callers need only
		/// test for non-zero.
		/// </summary>
		private int OpenPort()
		{
			var result = printer.THLOpenPort(ComPort);
			if (result == -11) //-11 stands for 'port already opened'
				result = 0;
			return result;
		}

		public override void InitializePrinter()
		{
			ComPort = _settings.FiscalPrinterPort;
		}

		public override bool SupportsCustomPaymentForm()
		{
			return true;
		}

		/// <summary>
		/// Opens and closes the port; the result is true only when THLClosePort returns 0.
		/// </summary>
		public bool CheckPrinter()
		{
			var result = OpenPort();
			result = printer.THLClosePort();
			return result == 0 ? true : false;
		}

		public override ErrorCode CashierLogin(string cashierName, string cashName)
		{
			var result = OpenPort();
			if (result != 0)
				return ErrorLogger.AndLog(OldThermalErrorCode(1851, LocExtensions.TranslateKey("BladOtwarciaPortu")),
					result);

			// The port is closed after LBLOGIN whatever the login returned, and the driver's
			// result goes into the logged message.
			result = printer.LBLOGIN(cashierName, cashName);

			printer.THLClosePort();

			return result == 0 ? ErrorCode.None : ErrorLogger.AndLog(OldThermalErrorCode((1852),
				LocExtensions.TranslateKey("WewnetrznyBladDrukarki") + ": " + result));
		}

		public override ErrorCode CashierLogout(string cashierName, string cashName)
		{
			var result = OpenPort();
			if (result != 0)
				return OldThermalErrorCode(1851, LocExtensions.TranslateKey("BladOtwarciaPortu"));

			result = printer.LBLOGOUT(cashierName, cashName);

			printer.THLClosePort();

			return result == 0
				? ErrorCode.None
				: ErrorLogger.AndLog(OldThermalErrorCode(1852,
					LocExtensions.TranslateKey("WewnetrznyBladDrukarki") + result));
		}

		public override ErrorCode PrintInvoice(Invoice invoice)
		{
			throw new NotSupportedException();
		}

		public override ErrorCode PrintReceipt(Receipt receipt)
		{
			var CR = '\r'.ToString();

			var result = -1;
			var response = string.Empty;
			var found_symbol = string.Empty;
			receipt.ResetPaymentType();

			result = OpenPort();

			if (result == 0)
			{
				// Clears the driver's buffer and cancels a receipt the printer still reports, so
				// the new header is not sent into a pending transaction.
				result = printer.THLCleanComBuf();
				CancelReceiptIfOpen();

				// Slashes become spaces because '/' ends parameters in the raw commands built
				// below.
				var systemNumber = receipt.SystemNumber.Replace('/', ' ');

				result = printer.LBTRSHDR(0, 3, systemNumber, " ", " ");

				if (result == 0)
				{
					byte counter = 1;
					foreach (var item in receipt.Items)
					{
						found_symbol = _settings.GetSymbolByVat(item.Vat, item.VatFree, ForcedVatSymbol);
						var productName = Config.GetFinalProductName(item, ForcedVatSymbol, MaxLineLength, receipt.AsZero, _settings.IdentifyReceiptItems).Replace('/', ' ');

						// An empty symbol means no VAT rate matched the item; the open receipt is
						// cancelled before returning.
						if (found_symbol == "")
						{
							CancelReceiptIfOpen();
							printer.THLClosePort();
							return ErrorLogger.AndLog(OldThermalErrorCode(752,
								LocExtensions.TranslateKey("ProblemStawkiVAT")));
						}

						var netto = item.PriceGross;
						netto = Math.Round(netto, 2);
						var cena = netto.ToString();
						//writing always prises with dot instead of coma because Bok
						//(part of ThermalDrv dll) requrieds them. Also it works fine on standard configured PCs.
						cena = cena.Replace(',', '.');
						var ile_brutto = Math.Round(netto*item.Quantity, 2);
						var ilosc_brutto = ile_brutto.ToString();
						ilosc_brutto = ilosc_brutto.Replace(',', '.');
						var ilosc = item.Quantity.ToString().Replace(',', '.');

						// For item 1 named Milk with quantity 3, symbol A and the prices above,
						// the command becomes "1$lMilk\r3\rA/2.5/7.5/".
						var productToPrint = counter.ToString() + "$l"; //line number and item command
						productToPrint += productName + CR;
						productToPrint += ilosc + CR; //command parameter
						productToPrint += found_symbol + "/"; //command parameter
						productToPrint += cena + "/"; //command parameter
						productToPrint += ilosc_brutto + "/"; //command parameter

						result = printer.THLSend(productToPrint, 1, 1);
						if (result != 0)
						{
							response = GetError(result);
							CancelReceiptIfOpen();
							printer.THLClosePort();
							return ErrorLogger.AndLog( 
								OldThermalErrorCode(753,
									LocExtensions.TranslateKey("ProblemZWydrukiem")),
								productToPrint,
								result);
						}

						//to be sure the driver has finished writing the command
						var productResponse = printer.THLReceive();
						// A reply error breaks the loop with result non-zero, which skips the
						// total and leads to the cancel further down.
						result = getErrorCodeFromResponse(productResponse);
						if (result != 0)
							break;

						counter++;
					}

					if (result == 0)
					{
						var total_brutto = Math.Round(receipt.TotalGrossPrice, 2).ToString();
						total_brutto = total_brutto.Replace(',', '.');
						var total = total_brutto;
						var cashier = "";
						if (! string.IsNullOrEmpty(receipt.CashierName))
						{
							// The cashier code is "01" followed by the name's first character, for
							// example "01K"; when there is no name it stays empty.
							cashier = "01" + receipt.CashierName[0];
						}

						// With a total of 7.5 and that cashier, the command becomes
						// "1;0;0$e01K\r7.5/7.5/".
						var payment = "1;0;0" + "$e" + cashier + CR; //format line and command parameter
						payment += total + "/" + total_brutto + "/";

						result = printer.THLSend(payment, 1, 1);
						if (result != 0)
						{
							response = GetError(result);
							CancelReceiptIfOpen();
							printer.THLClosePort();
							return ErrorLogger.AndLog(OldThermalErrorCode(
									753,
									LocExtensions.TranslateKey("ProblemZWydrukiem") + response),
								payment,
								result);
						}

						//to be sure the driver has finished writing the command
						var paymentResponse = printer.THLReceive();
						result = getErrorCodeFromResponse(paymentResponse);
					}
				}
			}

			if (result == 0)
			{
				// Payment forms are added only after the header, every item and the total have all
				// succeeded.
				var wrapper = ThermalAPIWrapper.Create(printer, OnDeliveryPaymentType);
				wrapper.AddPaymentForm(receipt, PaymentFormErrorsLoggerFactory.GetLogger());
			}
			else
			{
				CancelReceiptIfOpen();
				response = GetError(result);
			}

			printer.THLClosePort();
			return result == 0
				? ErrorCode.None
				: ErrorLogger.AndLog(OldThermalErrorCode(753, LocExtensions.TranslateKey("ProblemZWydrukiem") + response), result);
		}

		public override ErrorCode TestFiscalPrinterConnection()
		{
			var result = OpenPort();

			// The open result is overwritten, so success depends only on THLSendBel returning 0.
			result = printer.THLSendBel();
			if (result != 0)
				return ErrorLogger.AndLog(OldThermalErrorCode(841,
						LocExtensions.TranslateKey("NieznanyBladDrukarkiWReakcjiNaKomendeTHLSendBel")),
					result);

			return ErrorCode.None;
		}

		public override void ClosePrinter()
		{
			// The DriverDisposed guard makes a second call a no-op.
			if (DriverDisposed) return;
			printer.THLClosePort();
			printer.Dispose();
			DriverDisposed = true;
		}

		/// <summary>
		/// Reads the number between the first 'P' and the first '#'; "P12#" gives 12. An empty or
		/// null reply gives -20, an unparsable number gives 301, and a missing 'P', a missing '#'
		/// or a '#' before 'P' gives 0.
		/// </summary>
		private int getErrorCodeFromResponse(string response)
		{
			var error_code = 0;
			if (! string.IsNullOrEmpty(response))
				try
				{
					var startpcos = response.IndexOf('P');
					startpcos++;
					var endpcos = response.IndexOf('#');
					if (startpcos > 0 && endpcos > 0)
					{
						var length = endpcos - startpcos;

						if (length > 0)
						{
							var errorCode = response.Substring(startpcos, length);//Error code
							if (! string.IsNullOrEmpty(errorCode)) error_code = int.Parse(errorCode);
						}
					}
				}
				catch
				{
					error_code = 301;
				}
			else
				error_code = -20;
			return error_code;
		}

		private void CancelReceiptIfOpen()
		{
			// Sends LBTREXITCAN only when the ENQ status text contains "PAR=1".
			var status = printer.THLSendENQ();
			if (! string.IsNullOrEmpty(status))
				if (status.Contains("PAR=1"))
					printer.LBTREXITCAN(0, "", "", "");
		}

		public override ErrorCode OpenDrawer()
		{
			// Returns success without contacting the printer.
			return ErrorCode.None;
		}

		public ErrorCode OldThermalErrorCode(int errorCode, string errorMessage)
		{
			// Wraps a code and message with DriverName so that logs show which driver failed.
			return new ErrorCode(errorCode, errorMessage, DriverName);
		}
	}
}
