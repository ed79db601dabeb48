// Stand-in for the Novitus fiscal printer driver (COM object OICFiscalPrinter): no device is
// driven; every document it is sent goes to the journal (FiscalStandIn.Journal).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using FiscalStandIn;

namespace OICFiscalPrinterLib
{
    [ComImport]
    [Guid("50CD355C-955A-4387-ABB9-67CFE23307C5")]
    [CoClass(typeof(OICFiscalPrinterClass))]
    public interface OICFiscalPrinter : IOICFiscalPrinter
    {
    }

    public class OICFPAmounts
    {
        internal readonly List<object[]> Items = new List<object[]>();

        public void Add(int id, string name, decimal value, string textInfo)
        {
            Items.Add(new object[] { id, name, value, "", textInfo });
        }

        public void AddEx(int id, string name, decimal value, string currency, string textInfo)
        {
            Items.Add(new object[] { id, name, value, currency, textInfo });
        }

        public void Clear()
        {
            Items.Clear();
        }
    }

    public class OICFPReceiptSummary
    {
        public string SystemNumber { get; set; }

        public OICFPAmounts Amounts { get; } = new OICFPAmounts();
    }

    public class OICFPInvoiceOpenParameters
    {
        public int AdditionalCopyCount { get; set; }
        public string InvoiceNumber { get; set; }
        public string BuyerTaxPayerID { get; set; }
        public List<string> BuyerData { get; } = new List<string>();
        public string BuyerName { get; set; }
        public int PrintFlags { get; set; }
        public OICFPTextAlignment BuyerDataAlignment { get; set; }
        public int SummaryFlags { get; set; }
        public DateTime SaleDate { get; set; }
        public string PaymentTimeLimit { get; set; }
        public string PaymentForm { get; set; }
    }

    public class OICFPInvoiceItem
    {
        public string Name { get; set; }
        public double Quantity { get; set; }
        public string QuantityUnit { get; set; }
        public string TaxRate { get; set; }
        public double Price { get; set; }
        public double Value { get; set; }
        public double Discount { get; set; }
        public OICFPDiscountType DiscountType { get; set; }
    }

    /// <summary>
    /// The device: each call succeeds and is journalled, unless FISKAL_FAIL names it, when it
    /// returns false with native error 1 as the driver reports a refused command.
    /// </summary>
    public class OICFiscalPrinterClass : OICFiscalPrinter
    {
        private const string Driver = "novitus";
        private readonly string[] footer = new string[8];
        private decimal total;

        public string PortName { get; set; }
        public string PortConfigString { get; set; }
        public int Timeout { get; set; }
        public bool Active { get; set; }
        public int LastNativeError { get; private set; }
        public string LastNativeErrorMessage { get; private set; } = "";
        public bool ReceiptIsOpen { get; private set; }
        public string PrinterDriver { get; set; }
        public int LineCharCount { get { return 40; } }
        public bool LogTransmission { get; set; }
        public string LogFolderName { get; set; }

        public string this[int i = -1]
        {
            get { return i >= 0 && i < footer.Length ? footer[i] : null; }
            set { if (i >= 0 && i < footer.Length) footer[i] = value; }
        }

        private bool Call(string name)
        {
            bool fails = Journal.Fails(name);
            LastNativeError = fails ? 1 : 0;
            LastNativeErrorMessage = fails ? name + " refused" : "";
            return !fails;
        }

        public bool ReadDLEStatus(ref bool OnLine, ref bool PaperOut, ref bool Error)
        {
            OnLine = true;
            PaperOut = false;
            Error = false;
            Journal.Write(Driver, "test", "port", PortName);
            return Call("ReadDLEStatus");
        }

        public bool Beep() { return Call("Beep"); }

        public void ResetPort() { }

        public void Close() { }

        public bool SetDiscountCalculationMethod(int Method) { return Call("SetDiscountCalculationMethod"); }

        public bool CashierLogIn(string CashierInfo, string CashInfo)
        {
            if (!Call("CashierLogIn")) return false;
            Journal.Write(Driver, "cashier-in", "name", CashierInfo, "till", CashInfo);
            return true;
        }

        public bool CashierLogOut()
        {
            if (!Call("CashierLogOut")) return false;
            Journal.Write(Driver, "cashier-out");
            return true;
        }

        public bool OpenReceipt()
        {
            if (!Call("OpenReceipt")) return false;
            ReceiptIsOpen = true;
            total = 0;
            Journal.Write(Driver, "open", "document", "receipt");
            return true;
        }

        public bool ReceiptItemEx(string Name, string TaxRate, decimal Price, double Qtty, string QttyUnit, decimal Value, decimal Discount = 0.0000M, OICFPDiscountType DiscountType = OICFPDiscountType.ofpdtPercentage)
        {
            if (!Call("ReceiptItemEx")) return false;
            total += Value - Discount;
            Journal.Write(Driver, "line", "name", Name, "qty", Qtty, "unit", QttyUnit, "vat", TaxRate, "price", Price, "value", Value, "discount", Discount);
            return true;
        }

        public bool PrintCustomerIdentifier(OICFPBuyerTaxPayerIDType IdentifierType, string Identifier)
        {
            if (!Call("PrintCustomerIdentifier")) return false;
            Journal.Write(Driver, "nip", "value", Identifier);
            return true;
        }

        public bool PaymentCashEUR(double EURExchangeRate, double EURReceiptTotal, double EURCash, double EURRest, double Rest)
        {
            if (!Call("PaymentCashEUR")) return false;
            Journal.Write(Driver, "payment", "code", "EUR", "amount", EURCash, "rate", EURExchangeRate);
            return true;
        }

        public OICFPReceiptSummary CreateReceiptSummary() { return new OICFPReceiptSummary(); }

        public bool CloseReceiptEx2(OICFPReceiptSummary ReceiptSummary)
        {
            if (!Call("CloseReceiptEx2")) return false;
            Summary(ReceiptSummary);
            ReceiptIsOpen = false;
            Journal.Write(Driver, "close", "total", total);
            return true;
        }

        public bool AbortReceipt()
        {
            ReceiptIsOpen = false;
            Journal.Write(Driver, "cancel");
            return Call("AbortReceipt");
        }

        public bool OpenDrawer(int DrawerID = 0)
        {
            if (!Call("OpenDrawer")) return false;
            Journal.Write(Driver, "drawer");
            return true;
        }

        public OICFPInvoiceOpenParameters CreateInvoiceOpenParameters() { return new OICFPInvoiceOpenParameters(); }

        public OICFPInvoiceItem CreateInvoiceItem() { return new OICFPInvoiceItem(); }

        public OICFPReceiptSummary CreateInvoiceSummary() { return new OICFPReceiptSummary(); }

        public bool InvoiceOpen(OICFPInvoiceOpenParameters Parameters)
        {
            if (!Call("InvoiceOpen")) return false;
            ReceiptIsOpen = true;
            total = 0;
            Journal.Write(Driver, "open", "document", "invoice", "number", Parameters.InvoiceNumber, "copies", Parameters.AdditionalCopyCount,
                "buyer", string.Join("|", new[] { Parameters.BuyerName }.Concat(Parameters.BuyerData)), "payment", Parameters.PaymentForm);
            if (!string.IsNullOrEmpty(Parameters.BuyerTaxPayerID))
                Journal.Write(Driver, "nip", "value", Parameters.BuyerTaxPayerID);
            return true;
        }

        public bool InvoicePrintItem(OICFPInvoiceItem Item)
        {
            if (!Call("InvoicePrintItem")) return false;
            total += (decimal)Item.Value - (decimal)Item.Discount;
            Journal.Write(Driver, "line", "name", Item.Name, "qty", Item.Quantity, "unit", Item.QuantityUnit, "vat", Item.TaxRate, "price", Item.Price, "value", Item.Value, "discount", Item.Discount);
            return true;
        }

        public bool InvoiceCloseEx(OICFPReceiptSummary InvoiceSummary)
        {
            if (!Call("InvoiceCloseEx")) return false;
            Summary(InvoiceSummary);
            return true;
        }

        public bool InvoiceFinalize(int EndType)
        {
            if (!Call("InvoiceFinalize")) return false;
            ReceiptIsOpen = false;
            Journal.Write(Driver, "close", "total", total);
            return true;
        }

        public bool InvoiceCancel()
        {
            ReceiptIsOpen = false;
            Journal.Write(Driver, "cancel");
            return Call("InvoiceCancel");
        }

        private void Summary(OICFPReceiptSummary summary)
        {
            foreach (var amount in summary.Amounts.Items)
                Journal.Write(Driver, "payment", "code", amount[0], "name", amount[1], "amount", amount[2], "currency", amount[3]);
            if (!string.IsNullOrEmpty(summary.SystemNumber))
                Journal.Write(Driver, "sysnum", "value", summary.SystemNumber);
        }
    }
}
