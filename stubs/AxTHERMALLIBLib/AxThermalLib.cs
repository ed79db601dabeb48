// Stand-in for the Posnet "Thermal" ActiveX control (AxTHERMALLIBLib.AxThermalLib), a plain
// IDisposable: no device is driven; every document it is sent goes to the journal.
using System;
using FiscalStandIn;

namespace AxTHERMALLIBLib
{
    /// <summary>
    /// The device: calls answer 0 and are journalled; a call named in FISKAL_FAIL answers with
    /// the device's error code 1. THLSendENQ reports PAR=1 while a transaction is open.
    /// </summary>
    public class AxThermalLib : IDisposable
    {
        private const string Driver = "thermal";
        private bool transaction;

        public void CreateControl() { }

        public void Dispose() { }

        private static int Result(string call)
        {
            return Journal.Fails(call) ? 1 : 0;
        }

        public int THLOpenPort(string port) { return Result("THLOpenPort"); }

        public int THLClosePort() { return Result("THLClosePort"); }

        public int THLCleanComBuf() { return 0; }

        public string THLSendDLE() { return "ONL=1"; }

        public string THLSendENQ() { return transaction ? "PAR=1" : "PAR=0"; }

        public int THLSendBel()
        {
            Journal.Write(Driver, "bell");
            return Result("THLSendBel");
        }

        public int LBLOGIN(string cashier, string cashRegister)
        {
            if (Journal.Fails("LBLOGIN")) return 1;
            Journal.Write(Driver, "cashier-in", "name", cashier, "till", cashRegister);
            return 0;
        }

        public int LBLOGOUT(string cashier, string cashRegister)
        {
            if (Journal.Fails("LBLOGOUT")) return 1;
            Journal.Write(Driver, "cashier-out", "name", cashier);
            return 0;
        }

        public int LBTRSHDR(int lines, int mode, string text1, string text2, string text3)
        {
            if (Journal.Fails("LBTRSHDR")) return 1;
            transaction = true;
            Journal.Write(Driver, "open", "document", "receipt", "header", text1);
            return 0;
        }

        public int LBTRSLN(byte lineNo, short discountFlag, int discountType, string name, string quantity, string vat, string price, string gross, string discount, string description)
        {
            if (Journal.Fails("LBTRSLN")) return 1;
            Journal.Write(Driver, "line", "name", name, "qty", quantity, "vat", vat, "price", price, "value", gross, "discount", discountFlag == 0 ? "0" : discount);
            return 0;
        }

        public int THLAddFormPlat(short type, string name, string amount)
        {
            if (Journal.Fails("THLAddFormPlat")) return 1;
            Journal.Write(Driver, "payment", "code", type, "name", name, "amount", amount);
            return 0;
        }

        public int LBTREXIT(int cancel, int mode, int discount, string code, string systemNumber, string text1, string text2, string total, string paid, string change)
        {
            if (Journal.Fails("LBTREXIT")) return 1;
            transaction = false;
            Journal.Write(Driver, "sysnum", "value", systemNumber);
            Journal.Write(Driver, "close", "total", total, "paid", paid);
            return 0;
        }

        public int LBTREXITCAN(int mode, string text1, string text2, string text3)
        {
            transaction = false;
            Journal.Write(Driver, "cancel");
            return 0;
        }

        /// <summary>
        /// Raw frames: "n$lname\rqty\rvat/price/gross/" is a line, "...$ecashier\rtotal/total/"
        /// closes the receipt.
        /// </summary>
        public int THLSend(string frame, int wait, int retries)
        {
            if (Journal.Fails("THLSend")) return 1;
            int command = frame.IndexOf('$');
            string body = command >= 0 && command + 2 <= frame.Length ? frame.Substring(command + 2) : frame;
            string[] parts = body.Split('\r');
            if (frame.Contains("$l") && parts.Length >= 3)
            {
                string[] amounts = parts[2].Split('/');
                Journal.Write(Driver, "line", "name", parts[0], "qty", parts[1], "vat", amounts[0], "price", amounts.Length > 1 ? amounts[1] : "", "value", amounts.Length > 2 ? amounts[2] : "");
            }
            else if (frame.Contains("$e") && parts.Length >= 2)
            {
                transaction = false;
                Journal.Write(Driver, "close", "total", parts[1].Split('/')[0], "cashier", parts[0]);
            }
            return 0;
        }

        /// <summary>
        /// The reply to the last frame: "P0#" when it was taken, "P1#" when FISKAL_FAIL names
        /// THLReceive.
        /// </summary>
        public string THLReceive()
        {
            return Journal.Fails("THLReceive") ? "P1#" : "P0#";
        }
    }
}
