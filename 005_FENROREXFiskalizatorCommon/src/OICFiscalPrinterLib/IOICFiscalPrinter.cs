/*
 * Declares the COM dual interface through which managed code drives a fiscal printer component,
 * plus three int-backed enums passed to it. Every member carries a DispId so late-bound IDispatch
 * calls resolve to the same entries as vtable calls. The MarshalAs attributes send strings as
 * BSTRs and money as COM Currency. Receipts and invoices each pair an open call with a close call,
 * and the close call takes a summary object from this interface's matching Create method. Most
 * operations return a bool, and failure details are exposed through LastNativeError and
 * LastNativeErrorMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

#pragma warning disable 1591

namespace OICFiscalPrinterLib
{
	/// <summary>
	/// ComImport means no managed implementation exists; the runtime binds this interface to the
	/// COM object registered under this GUID. The GUID and the DispIds must stay identical to the
	/// component's type library, or calls will reach the wrong members.
	/// </summary>
	[Guid("50CD355C-955A-4387-ABB9-67CFE23307C5")]
	[ComImport]
	[CLSCompliant(false)]
	[TypeLibType(TypeLibTypeFlags.FDual | 
		TypeLibTypeFlags.FDispatchable)]
	public interface IOICFiscalPrinter
	{
		[DispId(1)]
		string PortName
		{
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(2)]
		string PortConfigString
		{
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(71)]
		int Timeout
		{
			[DispId(71)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(71)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(3)]
		bool Active
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		/// <summary>
		/// Read-only; it is read after a method returns false to learn the component's own error
		/// code.
		/// </summary>
		[DispId(8)]
		int LastNativeError
		{
			[DispId(8)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(65)]
		string LastNativeErrorMessage
		{
			[DispId(65)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(10)]
		bool ReceiptIsOpen
		{
			[DispId(10)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(24)]
		string PrinterDriver
		{
			[DispId(24)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(24)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// A parameterized COM property that C# exposes as an indexer named FooterTxtSections. When
		/// the index is omitted it defaults to -1.
		/// </summary>
		[DispId(31)]
		[IndexerName("FooterTxtSections")]
		string this[int i = -1]
		{
			[DispId(31)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(31)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: Optional]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(248)]
		int LineCharCount
		{
			[DispId(248)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(34)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool AbortReceipt();
		
		[DispId(25)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool Beep();

		[DispId(74)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool CashierLogIn([In][MarshalAs(UnmanagedType.BStr)] string CashierInfo, 
			[In][MarshalAs(UnmanagedType.BStr)] string CashInfo);

		[DispId(75)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool CashierLogOut();
		
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Close();
		
		/// <summary>
		/// Takes a summary obtained from CreateReceiptSummary on this same printer interface.
		/// </summary>
		[DispId(72)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool CloseReceiptEx2([In][MarshalAs(UnmanagedType.Interface)] OICFPReceiptSummary ReceiptSummary);
		
		[DispId(240)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		OICFPReceiptSummary CreateReceiptSummary();
				
		/// <summary>
		/// Omitting the argument targets drawer 0.
		/// </summary>
		[DispId(39)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool OpenDrawer(int DrawerID = 0);
		
		[DispId(32)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool OpenReceipt();
		
		/// <summary>
		/// All five amounts travel as doubles rather than Currency, so they carry binary
		/// floating-point rounding, unlike the decimal amounts in ReceiptItemEx.
		/// </summary>
		[DispId(241)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool PaymentCashEUR([In] double EURExchangeRate, [In] double EURReceiptTotal, [In] double EURCash, 
			[In] double EURRest, [In] double Rest);
		
		/// <summary>
		/// The status comes back through the three in/out flags, so callers must pass variables,
		/// and the values they pass in are overwritten.
		/// </summary>
		[DispId(201)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool ReadDLEStatus([In][Out] ref bool OnLine, [In][Out] ref bool PaperOut, [In][Out] ref bool Error);
		
		/// <summary>
		/// Price, Value and Discount marshal as COM Currency, a 64-bit fixed-point type with four
		/// decimal places. Digits beyond the fourth decimal place are not kept, and values outside
		/// Currency's range cannot be converted. When omitted, the discount is 0 of type
		/// percentage.
		/// </summary>
		[DispId(33)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool ReceiptItemEx([In][MarshalAs(UnmanagedType.BStr)] string Name, [In][MarshalAs(UnmanagedType.BStr)] string TaxRate, 
				[In][MarshalAs(UnmanagedType.Currency)] decimal Price, [In] double Qtty, [In][MarshalAs(UnmanagedType.BStr)] string QttyUnit, 
				[In][MarshalAs(UnmanagedType.Currency)] decimal Value, [MarshalAs(UnmanagedType.Currency)] decimal Discount = 0.0000M, 
				OICFPDiscountType DiscountType = OICFPDiscountType.ofpdtPercentage);
		
		[DispId(67)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ResetPort();

		[DispId(227)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool SetDiscountCalculationMethod([In] int Method);

		[DispId(288)]
		bool LogTransmission
		{ 
			[DispId(288)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(288)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(289)]
		string LogFolderName
		{ 
			[DispId(289)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(289)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(320)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool InvoiceOpen([In][MarshalAs(UnmanagedType.Interface)] OICFPInvoiceOpenParameters Parameters);
		
		[DispId(321)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool InvoicePrintItem([In][MarshalAs(UnmanagedType.Interface)] OICFPInvoiceItem Item);
		
		[DispId(323)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool InvoiceCancel();
		
		[DispId(324)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		OICFPInvoiceOpenParameters CreateInvoiceOpenParameters();
		
		[DispId(325)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		OICFPInvoiceItem CreateInvoiceItem();

		[DispId(356)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		OICFPReceiptSummary CreateInvoiceSummary();

		/// <summary>
		/// Uses a summary object from CreateInvoiceSummary. That method returns the same
		/// OICFPReceiptSummary type that receipts use.
		/// </summary>
		[DispId(357)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool InvoiceCloseEx([In][MarshalAs(UnmanagedType.Interface)] OICFPReceiptSummary InvoiceSummary);

		[DispId(358)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool InvoiceFinalize([In] int EndType);

		/// <summary>
		/// The kind of identifier is chosen with OICFPBuyerTaxPayerIDType and travels as an int.
		/// </summary>
		[DispId(371)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool PrintCustomerIdentifier([In] OICFPBuyerTaxPayerIDType IdentifierType, [In][MarshalAs(UnmanagedType.BStr)] string Identifier);	
	}

	/// <summary>
	/// The members take the values 0 and 1 in declaration order. Reordering or inserting members
	/// would change the numbers sent to the component.
	/// </summary>
	[Guid("74177223-160B-47B3-A260-10E15400187B")]
	[TypeLibType(4160)]
	public enum OICFPDiscountType : int
	{
		ofpdtPercentage,
		ofpdtCash
	}

	/// <summary>
	/// The values are 0, 1 and 2 in declaration order. No member of this interface takes this enum
	/// as a parameter.
	/// </summary>
	[Guid("2FB82BEE-F3FB-4CB3-9E06-044D49A832AA")]
	[TypeLibType(4160)]
	public enum OICFPTextAlignment : int
	{
		taLeftJustify,
		taCenter,
		taRightJustify
	}
	
	/// <summary>
	/// The values are 0, 1 and 2 in declaration order, matching what PrintCustomerIdentifier passes
	/// through.
	/// </summary>
	[Guid("94204B48-6464-4DA5-B08C-DD6A7A8FF5A6")]
	[TypeLibType(4160)]
	public enum OICFPBuyerTaxPayerIDType : int
	{
		tpiNIP,
		tpiREGON,
		tpiPESEL
	}	
#pragma warning restore 1591
}
