// Stand-in for the Innova fiscal printer driver (COM class innovax.printerClass): no device is
// driven; every document it is sent goes to the journal (FiscalStandIn.Journal).
using FiscalStandIn;

namespace innovax
{
    public interface printer
    {
        string ComPort { set; }
        string LogFileName { set; }
        bool DLE { get; }
        bool OpenPort(bool open);
        int DLEread();
        void BEL();
        void Close();
        void LBTRSHDR(int mode);
        void CANCELTR();
        void LBTRSLN(int lineNo, int rebateFlag, string name, double quantity, int vatCharCode, double price, double rebate);
        string TRpfn(int mode, int formId, int reserved, double value, string name);
        void TRpayIn(int mode, double paid, string text);
        void TRrest(int mode, double change, string text);
        void TRsystemNumber(int mode, string number);
        void LBTRXEND1(double total);
        int LBDSPdrawer();
    }

    /// <summary>
    /// The device: calls succeed and are journalled; a call named in FISKAL_FAIL answers as the
    /// device does when it fails (false, -1, 0, or an error message where success is empty).
    /// </summary>
    public class printerClass : printer
    {
        private const string Driver = "innova";
        private string port;

        public string ComPort { set { port = value; } }
        public string LogFileName { set { } }
        public bool DLE { get { return !Journal.Fails("DLE"); } }

        public bool OpenPort(bool open) { return !Journal.Fails("OpenPort"); }

        public int DLEread()
        {
            Journal.Write(Driver, "test", "port", port);
            return Journal.Fails("DLEread") ? -1 : 0;
        }

        public void BEL() { }

        public void Close() { }

        public void LBTRSHDR(int mode) { Journal.Write(Driver, "open", "document", "receipt"); }

        public void CANCELTR() { Journal.Write(Driver, "cancel"); }

        public void LBTRSLN(int lineNo, int rebateFlag, string name, double quantity, int vatCharCode, double price, double rebate)
        {
            Journal.Write(Driver, "line", "name", name, "qty", quantity, "vat", (char)vatCharCode, "price", price, "discount", rebate);
        }

        public string TRpfn(int mode, int formId, int reserved, double value, string name)
        {
            if (Journal.Fails("TRpfn")) return "Payment form refused";
            Journal.Write(Driver, "payment", "code", formId, "name", name, "amount", value);
            return "";
        }

        public void TRpayIn(int mode, double paid, string text) { Journal.Write(Driver, "paid", "amount", paid); }

        public void TRrest(int mode, double change, string text) { Journal.Write(Driver, "change", "amount", change); }

        public void TRsystemNumber(int mode, string number) { Journal.Write(Driver, "sysnum", "value", number); }

        public void LBTRXEND1(double total) { Journal.Write(Driver, "close", "total", total); }

        public int LBDSPdrawer()
        {
            if (Journal.Fails("LBDSPdrawer")) return 0;
            Journal.Write(Driver, "drawer");
            return 1;
        }
    }
}
