/*
 * Drives an Elzab fiscal printer through native calls into elzabdr.dll, translating receipts,
 * invoices, cashier logins and drawer openings into sequences of driver calls. Each native call
 * stores its status in the shared Result field, where 0 means success; any other value is turned
 * into text by pErrMessage into the shared ErrorMessage buffer, wrapped by ElzabErrorCode and
 * logged. A session starts with InitializePrinter, which opens the serial or network link, and
 * ends with ClosePrinter. Printing a document runs begin, items, trailer lines, payment and end in
 * that order, and cancels the open document if items or the end step fail.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using FENROREX.Fiskalizator.Common.FiscalPrinters;
using FENROREX.Fiskalizator.Common.Service;
using ILogger = FENROREX.Fiskalizator.Common.FiscalPrinters.ILogger;
using AACE.Localization;
using AACE.Extensions;
namespace FENROREX.Fiskalizator.Common
{
	/// <summary>
	/// Printer driver for the base FiscalPrinter. The DriverInfo code picks line-length and
	/// name-length limits. _settings supplies the connection and printing options.
	/// </summary>
	public class ElzabFiscalPrinter : FiscalPrinter
	{
		/// <summary>
		/// Reported by GetDriverName and stamped on every ErrorCode this class builds.
		/// </summary>
		public static readonly string DriverName = "ElzabFiscalPrinter";
		#region External DLLs

		#region Elzab DLL Methods

		/// <summary>
		/// Every import below binds a stdcall export of elzabdr.dll. The code treats a return of 0
		/// as success and passes any other value to pErrMessage for its text. The imports that take
		/// pointers are declared unsafe, so callers such as PrintReceipt must be unsafe too.
		/// </summary>
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "CommunicationInit")]
		public static extern int CommunicationInit(Int32 PortNo, Int32 Speed, Int32 Timeout);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "CommunicationInit2")]
		public static extern int CommunicationInit2(String IP, Int32 Port, Int32 Timeout);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "CommunicationEnd")]
		public static extern int CommunicationEnd();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ReceiptConditions")]
		public static extern int ReceiptConditions();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ReceiptBegin")]
		public static extern Int32 ReceiptBegin();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pInvoiceBegin", CharSet = CharSet.Ansi)]
		public static extern Int32 pInvoiceBegin(String Number, String Name1, String Name2, String Name3, String Name4, String Name5, String Name6, String NIP);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pInvoiceBeginEx", CharSet = CharSet.Ansi)]
		public static extern Int32 pInvoiceBeginEx(String Number, String Description, Int32 Copies, Int32 Signature, String Issuer1, String Issuer2, String Issuer3, String Issuer4, String Issuer5, String Issuer6, String IssuerAuthorizedPerson, String Recipient1, String Recipient2, String Recipient3, String Recipient4, String Recipient5, String Recipient6, String RecipientAuthorizedPerson, String PaymentDeadline, String PaymentForm);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReceiptItemEx", CharSet = CharSet.Ansi)]
		public static extern Int32 pReceiptItemEx(Int32 Sprzed, String Nazwa, Int32 Stawka, Int32 Komunikat, Int32 Ilosc, Int32 MP, String Jedn, Int32 Cena);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReceiptItem", CharSet = CharSet.Ansi)]
		public unsafe static extern Int32 pReceiptItem(Int32 Sprzed, String Nazwa, Int32 Stawka, Int32 Komunikat, Int32 Ilosc, Int32 MP, String Jedn, Int32 Cena, Int32* Wartosc);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ReceiptEnd")]
		public static extern Int32 ReceiptEnd(Int32 Disc);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintSubtotal")]
		public static extern Int32 PrintSubtotal();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "OpenDrawer")]
		public static extern Int32 OpenDrawer(Int32 Number);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ReceiptCancel")]
		public static extern Int32 ReceiptCancel();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintControl")]
		public static extern Int32 PrintControl(Int32 BeforePrinting);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "PrintResume")]
		public static extern Int32 PrintResume();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "DailyReport")]
		public static extern Int32 DailyReport(Int32 Unconditionally);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "PeriodReport")]
		public static extern Int32 PeriodReport(Int32 Fiscal, Int32 yy1, Int32 mm1, Int32 dd1, Int32 yy2, Int32 mm2, Int32 dd2);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "LockedArticlesReport")]
		public static extern Int32 LockedArticlesReport();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "MonthlyReport")]
		public static extern Int32 MonthlyReport(Int32 Fiscal, Int32 Year, Int32 Month);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "NumberReport")]
		public static extern Int32 NumberReport(Int32 Fiscal, Int32 FirstNumber, Int32 LastNumber);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ReceiptNumber")]
		public unsafe static extern Int32 ReceiptNumber(Int32* Number);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "DailyReportNumber")]
		public unsafe static extern Int32 DailyReportNumber(Int32* Number);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "WriteLineFeed")]
		public static extern Int32 WriteLineFeed(Int32 Number);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "PrinterStatusReport")]
		public static extern Int32 PrinterStatusReport();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "SetVAT")]
		public unsafe static extern Int32 SetVAT(Int32* Ile, Int32 A, Int32 B, Int32 C, Int32 D, Int32 E, Int32 F, Int32 G);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ReadVAT")]
		public unsafe static extern Int32 ReadVAT(Int32* Ile, Int32* A, Int32* B, Int32* C, Int32* D, Int32* E, Int32* F, Int32* G);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ErasePayments")]
		public static extern Int32 ErasePayments();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "EraseLines")]
		public static extern Int32 EraseLines();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pDeviceName", CharSet = CharSet.Ansi)]
		public static extern Int32 pDeviceName(StringBuilder Name);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pFillPayment", CharSet = CharSet.Ansi)]
		public static extern Int32 pFillPayment(Int32 Number, String Name, Int32 Total, Int32 Rest);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pFillLines", CharSet = CharSet.Ansi)]
		public unsafe static extern Int32 pFillLines(Int32 Number, String Line, Int32* FreeLines);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "NonFiscalPrintoutBegin")]
		public static extern Int32 NonFiscalPrintoutBegin(Int32 Number);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "NonFiscalPrintoutEnd")]
		public static extern Int32 NonFiscalPrintoutEnd();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pNonFiscalPrintoutLine", CharSet = CharSet.Ansi)]
		public static extern Int32 pNonFiscalPrintoutLine(Int32 Number, String Text, Int32 If0A);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pDllVersion", CharSet = CharSet.Ansi)]
		public static extern Int32 pDllVersion(StringBuilder Ver);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pDllAuthor", CharSet = CharSet.Ansi)]
		public static extern Int32 pDllAuthor(StringBuilder Auth);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pErrMessage", CharSet = CharSet.Ansi)]
		public static extern int pErrMessage(Int32 Number, StringBuilder Message);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pCharsInArticleName", CharSet = CharSet.Ansi)]
		public static extern Int32 pCharsInArticleName(String Name);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReadClock", CharSet = CharSet.Ansi)]
		public static extern Int32 pReadClock(StringBuilder Time);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReadUniqueNumber", CharSet = CharSet.Ansi)]
		public static extern Int32 pReadUniqueNumber(StringBuilder Number);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReadTotal", CharSet = CharSet.Ansi)]
		public static extern Int32 pReadTotal(StringBuilder Total);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReadSelTotal", CharSet = CharSet.Ansi)]
		public static extern Int32 pReadSelTotal(String Rate, StringBuilder Total);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pDisplayFP600", CharSet = CharSet.Ansi)]
		public unsafe static extern Int32 pDisplayFP600(Int32 Number, Char* Caption);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ChangeTime")]
		public static extern Int32 ChangeTime(Int32 Hour, Int32 Minute);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "PackageItem")]
		public static extern Int32 PackageItem(Int32 Param, Int32 Number, Int32 Quantity, Int32 Price);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pControlPrintout", CharSet = CharSet.Ansi)]
		public static extern Int32 pControlPrintout(Int32 Oper, String Name, Int32 TaxRate);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "SetDebugMode")]
		public static extern Int32 SetDebugMode();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "ClearDebugMode")]
		public static extern Int32 ClearDebugMode();
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pAdditionalCurrencyPayment", CharSet = CharSet.Ansi)]
		public static extern Int32 pAdditionalCurrencyPayment(Int32 Number, Int32 IsChange, StringBuilder Name, Int32 PaidInForeignCurrency, Int32 ExchangeRate, Int32 QAC, Int32 PaidInBaseCurrency);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pCurrencyPayment1", CharSet = CharSet.Ansi)]
		public static extern Int32 pCurrencyPayment1(StringBuilder CurrencyName, StringBuilder Rate, Int32 Quantity, Int32 Subtotal, Int32 Send);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pCurrencyPayment2", CharSet = CharSet.Ansi)]
		public static extern Int32 pCurrencyPayment2(Int32 TotalInCurrency, Int32 TotalInBaseCurrency, Int32 Change, Int32 TypeOfChange, Int32 Send);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "_pWriteECRCashierCode", CharSet = CharSet.Ansi)]
		public static extern Int32 _pWriteECRCashierCode(Int32 ECRCode, String CashierCode);
		
		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "DiscountOrSurcharge")]
		public static extern Int32 DiscountOrSurcharge(Int32 Discount, Int32 Kwota);

		[DllImport(@"elzabdr.dll", SetLastError = false, CallingConvention = CallingConvention.StdCall, EntryPoint = "pReceiptPurchaserNIP")]
		public static extern Int32 pReceiptPurchaserNIP(String NIP);
		#endregion

		#endregion

		#region Private Fields
		/// <summary>
		/// Model code passed in by the caller. DefaultMaxLineLength and MinNameLength switch on it.
		/// </summary>
		private readonly string DriverInfo;
		/// <summary>
		/// Baud rate used only for serial links. The network link ignores it.
		/// </summary>
		private readonly int Speed = 9600;
		/// <summary>
		/// Passed as the timeout to both CommunicationInit and CommunicationInit2.
		/// </summary>
		private readonly int Timeout = 5;

		/// <summary>
		/// Defaults to '\0'. ForceVatSymbol replaces it, and item VAT symbol lookup and name
		/// building then use the new value.
		/// </summary>
		private char ForcedVatSymbol = '\0';
		private string PortNoString = "1";

		/// <summary>
		/// Holds the status of the most recent native call. Methods assign it and test it in the
		/// same expression.
		/// </summary>
		private int Result;
		/// <summary>
		/// Reused buffer with a capacity of 255 characters. pErrMessage fills it after each failed
		/// call, and it is read at once via ToString.
		/// </summary>
		private readonly StringBuilder ErrorMessage = new StringBuilder(255);
		/// <summary>
		/// Rebuilt on every AddPaymentForm call, so it always reflects the current
		/// OnDeliveryPayment setting.
		/// </summary>
		private ElzabPaymentForms paymentForms;

		#endregion
		public ElzabFiscalPrinter(string driverInfo, PrinterSettings settings)
			: base(settings)
		{
			DriverInfo = driverInfo;
		}

		/// <summary>
		/// An explicit CommandLineMaxLength overrides everything. Otherwise DriverInfo "1" to "4"
		/// gives 28 characters, and "5" or any unlisted code keeps the default of 40.
		/// </summary>
		public override int DefaultMaxLineLength
		{
			get
			{
				var commandLineLength = 40;
				if (CommandLineMaxLength != null) {
					return CommandLineMaxLength.Value;
				}
				switch (this.DriverInfo)
				{
					case "1": commandLineLength = 28; break;
					case "2": commandLineLength = 28; break;
					case "3": commandLineLength = 28; break;
					case "4": commandLineLength = 28; break;
					case "5": commandLineLength = 40; break;
				}

				return commandLineLength;
			}
		}

		/// <summary>
		/// An explicit CommandMinNameLength overrides everything. Otherwise DriverInfo "1" or "2"
		/// gives 10, and any other code gives 5.
		/// </summary>
		protected override int MinNameLength
		{
			get
			{
				var minNameLength = 5;
				if (CommandMinNameLength != null) {
					return CommandMinNameLength.Value;
				}
				switch (this.DriverInfo)
				{
					case "1": minNameLength = 10; break;
					case "2": minNameLength = 10; break;
					case "3": minNameLength = 5; break;
					case "4": minNameLength = 5; break;
					case "5": minNameLength = 5; break;
				}

				return minNameLength;
			}
		}

		public override void ForceVatSymbol(char symbol)
		{
			this.ForcedVatSymbol = symbol;
		}

		public override string GetDriverName()
		{
			return ElzabFiscalPrinter.DriverName;
		}

		#region Fiscal methods

		/// <summary>
		/// Chooses the link from PrinterConnectionType. Any type other than InternetConnection
		/// falls through to serial.
		/// </summary>
		private ErrorCode OpenPort()
		{
			switch (this._settings.PrinterConnectionType) {
				case PrinterConnectionTypes.InternetConnection:
					Result = CommunicationInit2(this._settings.PrinterAddressIp, _settings.PrinterNetworkPort, this.Timeout);
					break;
				case PrinterConnectionTypes.SerialConnection:
				default:
					// Takes the first run of digits from the port name, so "COM3" gives 3. With no
					// digits, TryParse leaves 0 and that 0 is passed to CommunicationInit.
					int.TryParse(Regex.Match(this._settings.FiscalPrinterPort, @"\d+").Value, out var fiscalPortNumber);
					Result = CommunicationInit(fiscalPortNumber, this.Speed, this.Timeout);
					break;
			}

			if (Result != 0) {
				pErrMessage(Result, ErrorMessage);
				var errorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(errorCode);
			}

			return ErrorCode.None;
		}

		/// <summary>
		/// Ends the link opened by OpenPort. A failure is logged and returned.
		/// </summary>
		private ErrorCode ClosePort()
		{
			if ((Result = CommunicationEnd()) != 0) {
				pErrMessage(Result, ErrorMessage);
				var errorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(errorCode);
			}

			return ErrorCode.None;
		}

		/// <summary>
		/// Reads the printer clock only to prove the link answers. The time text in sb is
		/// discarded.
		/// </summary>
		private ErrorCode ReadClock()
		{
			var sb = new StringBuilder(255);
			if ((Result = pReadClock(sb)) != 0) {
				pErrMessage(Result, ErrorMessage);
				var errorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(errorCode);
			}

			return ErrorCode.None;
		}

		/// <summary>
		/// Maps a one-letter VAT symbol to the driver's rate index: "A" gives 1 through "G" gives
		/// 7. Null, an empty or longer string, or any other letter gives 0.
		/// </summary>
		private int GetVatSymbol(string str)
		{
			var lineVatParam = 0;

			if (str == null || str.Length != 1)
				return 0;

			switch (str)
			{
				case "A": lineVatParam = 1; break;
				case "B": lineVatParam = 2; break;
				case "C": lineVatParam = 3; break;
				case "D": lineVatParam = 4; break;
				case "E": lineVatParam = 5; break;
				case "F": lineVatParam = 6; break;
				case "G": lineVatParam = 7; break;
				default: break;
			}

			return lineVatParam;
		}
		#endregion

		#region Printer commands
		/// <summary>
		/// The ErrorCode from OpenPort is not checked here. OpenPort has already logged it, and the
		/// debug mode call still runs.
		/// </summary>
		public override void InitializePrinter()
		{
			OpenPort();

			if (Config.PrinterDebug) {
				SetDebugMode();
			}
			else {
				ClearDebugMode();
			}
		}

		/// <summary>
		/// A clean clock read counts as a working connection. Otherwise the clock error is returned
		/// as it is.
		/// </summary>
		public override ErrorCode TestFiscalPrinterConnection()
		{
			var clockResult = ReadClock();
			return clockResult.Success ? ErrorCode.None : clockResult;
		}

		/// <summary>
		/// Sends each item with pReceiptItemEx in order. The first item failure logs its error,
		/// sets cancelDocument and stops the loop. A failed discount line only logs its error, and
		/// the loop goes on to the next item.
		/// </summary>
		private ErrorCode PrintDocumentItems(ReceiptItem[] items, out bool cancelDocument, bool isVatAsZero)
		{
			var vatSymbol = 1;
			var commentDocumentSetting = 0;
			var quantity = 0;
			var price = 0;
			ErrorCode lastErrorCode = ErrorCode.None;
			var stringItemName = "";
			cancelDocument = false;
			foreach (var item in items)
			{
				decimal priceBeforeDis;
				priceBeforeDis = 0;
				// A rebate line is used only when PrintRebates is on and the pre-discount gross is
				// strictly higher than the final gross.
				bool discount = _settings.PrintRebates && item.PriceGrossBeforeDiscount - item.PriceGross > 0;
				// Resolves the VAT letter from rate, exemption flag and any forced symbol, then
				// turns it into the 1 to 7 index. An unknown letter gives 0.
				vatSymbol = this.GetVatSymbol(_settings.GetSymbolByVat(item.Vat, item.VatFree, ForcedVatSymbol));
				stringItemName = Config.GetFinalProductName(item, ForcedVatSymbol, this.MaxLineLength, isVatAsZero, _settings.IdentifyReceiptItems, MinNameLength);

				if (discount)
				{
					priceBeforeDis = (item.PriceGrossBeforeDiscount - item.PriceGross);
				}

				// priceBeforeDis holds the discount amount, not a price. Example: 10.00 before and
				// 8.00 after gives 2.00, so this flag becomes 1 and a DiscountOrSurcharge call
				// follows the item.
				commentDocumentSetting = priceBeforeDis == 0 ? 0 : 1;
				// Quantity goes in thousandths and price in hundredths. For example, 1.5 becomes
				// 1500 and 12.34 becomes 1234. Convert.ToInt32 on a decimal rounds half to even.
				quantity = Convert.ToInt32(item.Quantity * 1000);
				// When a rebate is printed, the item is sold at its pre-discount price so the
				// discount line can bring it down. In the example above, 1000 is sent, not 800.
				price = Convert.ToInt32(((discount == false) ? item.PriceGross : item.PriceGrossBeforeDiscount) * 100);

				if ((Result = pReceiptItemEx((int)1, (string)stringItemName, (int)vatSymbol, (int)commentDocumentSetting, (int)quantity, (int)3, (string)item.QuantityUnit, (int)price)) != 0)
				{
					pErrMessage(Result, ErrorMessage);
					lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
					ErrorLogger.AndLog(lastErrorCode);
					cancelDocument = true;
					break;
				}

				if (commentDocumentSetting == 1)
				{
					// The amount comes from CalculateRebateForReceiptItem, not from
					// priceBeforeDis. It is scaled to hundredths like the price.
					var discountValue = Convert.ToInt32(CalculateRebateForReceiptItem(item) * 100);

					if ((Result = DiscountOrSurcharge((int)1, (int)discountValue)) != 0)
					{
						pErrMessage(Result, ErrorMessage);
						lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
						ErrorLogger.AndLog(lastErrorCode);
					}
				}
			}
			// Returns the last error seen, which can come from a discount line even when
			// cancelDocument stays false.
			return lastErrorCode;
		}

		/// <summary>
		/// Order: ReceiptBegin, items, optional purchaser NIP, system number line, then payment and
		/// ReceiptEnd. Errors from the NIP and system number steps are logged but do not cancel the
		/// receipt. A failed ReceiptBegin returns at once, before anything else is sent.
		/// </summary>
		public override unsafe ErrorCode PrintReceipt(Receipt receipt)
		{
			var cancelDocument = false;
			var lastErrorCode = ErrorCode.None;

			if ((Result = ReceiptBegin()) != 0)
			{
				pErrMessage(Result, ErrorMessage);
				lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(lastErrorCode);
			}

			// The item result is kept only to be returned if the receipt ends up cancelled. A
			// successful end returns None.
			lastErrorCode = PrintDocumentItems(receipt.Items, out cancelDocument, receipt.AsZero);

			// purchasers NIP to account for receipt
			if (_settings.PrintPurchasersNip && !String.IsNullOrEmpty(receipt.purchaserNip))
			{
				var res = pReceiptPurchaserNIP(receipt.purchaserNip);
				// Besides 0, a result of 240 is also accepted without logging.
				if (res != 0 && res != 240)
				{
					pErrMessage(res, ErrorMessage);
					lastErrorCode = ElzabErrorCode(res, ErrorMessage.ToString());
					ErrorLogger.AndLog(lastErrorCode);
				}
			}

			try
			{
				Int32 FreeLines;
				// Writes the receipt's SystemNumber through trailer slot 12. FreeLines is an out
				// value that nothing reads. The try block turns any exception from this call into
				// an ErrorCode with code -1.
				if ((Result = pFillLines(12, receipt.SystemNumber, &FreeLines)) != 0)
				{
					pErrMessage(Result, ErrorMessage);
					lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
					ErrorLogger.AndLog(lastErrorCode);
				}
			}
			catch (Exception ex)
			{
				lastErrorCode = ElzabErrorCode(-1, ex.FullMessage());
				ErrorLogger.AndLog(lastErrorCode);
			}

			if (!cancelDocument)
			{
				// Payment is added only when every item was accepted. If the payment fails, its
				// error is logged and kept, but ReceiptEnd is still attempted.
				lastErrorCode = AddPaymentForm(receipt);

				if ((Result = ReceiptEnd(0)) != 0)
				{
					pErrMessage(Result, ErrorMessage);
					lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
					ErrorLogger.AndLog(lastErrorCode);

					cancelDocument = true;
				}
			}

			// A cancelled document is voided on the printer and the drawer stays shut. The
			// ReceiptCancel status is not checked.
			if (cancelDocument)
			{
				ReceiptCancel();
				return lastErrorCode;
			}

			// The drawer result is ignored. A printed receipt reports success even if the drawer
			// fails.
			this.OpenDrawer();
			return ErrorCode.None;
		}

		/// <summary>
		/// Follows the same sequence as PrintReceipt but opens an invoice header and has no
		/// purchaser NIP step. Items, trailer line and payment come from invoice.Receipt.
		/// </summary>
		public override unsafe ErrorCode PrintInvoice(Invoice invoice)
		{
			var cancelDocument = false;
			var lastErrorCode = ErrorCode.None;

			// Only parts 0 to 5 of the split company name are passed on, as the six recipient
			// lines of the header.
			var compNameSplitted = SplitBuyerData(invoice.CompanyName);

			if ((Result = pInvoiceBeginEx(invoice.InvoiceNr,
				null, // opis 
				1, // liczba kopii
				1, // podpis
				null, //Issuer1, 
				null, //Issuer2,
				null, //Issuer3,
				null, //Issuer4,
				null, //Issuer5,
				null, //Issuer6,
				null, //IssuerAuthorizedPerson,
				compNameSplitted.TryGetValue(0), // line 1
				compNameSplitted.TryGetValue(1), //Recipient2,
				compNameSplitted.TryGetValue(2), //Recipient3,
				compNameSplitted.TryGetValue(3), //Recipient4,
				compNameSplitted.TryGetValue(4), //Recipient5,
				compNameSplitted.TryGetValue(5), //Recipient6,
				null, //RecipientAuthorizedPerson, 
				invoice.PaymentDate, // termin platnosci
				null // forma platnosci
				)) != 0)
			{
				pErrMessage(Result, ErrorMessage);
				lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(lastErrorCode);
			}

			// A failed item cancels the invoice through the same path as a receipt.
			lastErrorCode = PrintDocumentItems(invoice.Receipt.Items, out cancelDocument, invoice.Receipt.AsZero);

			try
			{
				Int32 FreeLines;
				if ((Result = pFillLines(12, invoice.Receipt.SystemNumber, &FreeLines)) != 0)
				{
					pErrMessage(Result, ErrorMessage);
					lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
					ErrorLogger.AndLog(lastErrorCode);
				}
			}
			catch (Exception ex)
			{
				lastErrorCode = ElzabErrorCode(-1, ex.FullMessage());
				ErrorLogger.AndLog(lastErrorCode);
			}
			if (!cancelDocument)
			{
				lastErrorCode = AddPaymentForm(invoice.Receipt);

				if ((Result = ReceiptEnd(0)) != 0)
				{
					pErrMessage(Result, ErrorMessage);
					lastErrorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
					ErrorLogger.AndLog(lastErrorCode);

					cancelDocument = true;
				}
			}
			if (cancelDocument)
			{
				ReceiptCancel();
				return lastErrorCode;
			}
			this.OpenDrawer();
			return ErrorCode.None;
		}

		/// <summary>
		/// cashName must be a number from 1 to 99; anything else, a name that does not parse
		/// included, is rejected here.
		/// </summary>
		public override ErrorCode CashierLogin(string cashierName, string cashName)
		{
			// TryParse writes 0 when parsing fails, which overwrites the -1. Non-numeric input
			// therefore lands below the range and is rejected.
			int fiscalPortNumber = -1;
			var cashNameStrippedNonNumeric = cashName;
			int.TryParse(cashNameStrippedNonNumeric, out fiscalPortNumber);

			if (fiscalPortNumber < 1 || fiscalPortNumber > 99)
			{
				return ErrorLogger.AndLog(ElzabErrorCode(1871, "NiepoprawnyNumerKasyZakres199".TranslateKey()));
			}


			// The validated number goes to the driver as the ECR code, together with cashierName
			// as the cashier code.
			if ((Result = _pWriteECRCashierCode(fiscalPortNumber, cashierName)) != 0)
			{
				pErrMessage(Result, ErrorMessage);
				var errorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(errorCode);
			}

			return ErrorCode.None;
		}

		public override void ClosePrinter()
		{
			ClosePort();
		}

		#endregion

		/// <summary>
		/// Opens drawer number 1 only. It is called automatically after each successfully ended
		/// receipt or invoice.
		/// </summary>
		public override ErrorCode OpenDrawer()
		{
			if ((Result = OpenDrawer(1)) != 0)
			{
				pErrMessage(Result, ErrorMessage);
				var errorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(errorCode);
			}

			return ErrorCode.None;
		}

		/// <summary>
		/// Registers the whole amount as payment slot 1, with 0 passed as the last argument. For
		/// PaymentType.Other, a non-empty PaymentForm is appended after a space to the mapped name.
		/// </summary>
		public ErrorCode AddPaymentForm(Receipt receipt)
		{
			this.paymentForms = new ElzabPaymentForms(this._settings.OnDeliveryPayment);
			var paymentTypeName = paymentForms.ToPaymentName(receipt.PaymentType);

			if (receipt.PaymentType == PaymentType.Other && !String.IsNullOrEmpty(receipt.PaymentForm))
				paymentTypeName += $" {receipt.PaymentForm}";

			// Formatted with the invariant culture, so the log always shows a dot as the decimal
			// separator.
			var paymentTotalPaidStr = receipt.TotalPaid.ToString(CultureInfo.InvariantCulture);
			ILogger logFormat = PaymentFormErrorsLoggerFactory.GetLogger();
			logFormat.LogFormat("FormaPlatnosciXSkonwertowanaDoZestawuNastepujacychParametrowNazwaXKwotaXWalutaX".TranslateKey(),
				receipt.PaymentType, paymentTypeName, paymentTotalPaidStr, receipt.PrinterCurrency);
			// The amount is rounded to 2 decimals half to even, then scaled to hundredths. For
			// example, 12.345 becomes 12.34, so 1234 is sent.
			if ((Result = pFillPayment(1, paymentTypeName, Convert.ToInt32(Math.Round(receipt.TotalPaid, 2) * 100), 0)) != 0)
			{
				pErrMessage(Result, ErrorMessage);
				var errorCode = ElzabErrorCode(Result, ErrorMessage.ToString());
				return ErrorLogger.AndLog(errorCode);
			}

			return ErrorCode.None;
		}

		public override bool SupportsCustomPaymentForm()
		{
			return true;
		}

		/// <summary>
		/// Tags any status code and message with DriverName. It is used for native failures, for -1
		/// on exceptions and for the cashier range check.
		/// </summary>
		public ErrorCode ElzabErrorCode(int errorCode, string errorMessage)
		{
			return new ErrorCode(errorCode, errorMessage, DriverName);
		}
	}
}
