/*
 * Drives Posnet fiscal printers through the native libposcmbth library to print receipts and
 * invoices, open the cash drawer and test the connection. Each of these operations follows one
 * life cycle. InitDevice creates a global device handle (serial by default, Ethernet in the online
 * subclass when configured) and opens a local handle. Commands then go through SendRequest, which
 * creates, posts, waits for and destroys one request, and a finally block calls TRUninit to
 * release both handles. A receipt is sent as trinit, an optional buyer NIP, one trline per item,
 * trpayment and trend. Both invoice variants send trline items and an invoice trend, and a VAT
 * symbol set by ForceVatSymbol feeds every item line.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using FENROREX.Fiskalizator.Common.Service;
using AACE;
using AACE.Localization;
using System.Linq;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters.Posnet
{
    /// <summary>
    /// Invoice printer for the default connection: the invoice header goes to the device as one
    /// trfvinit parameter block instead of separate buyer and number requests.
    /// </summary>
    public class PosnetFiscalPrinter : PosnetFiscalPrinterBase
    {
        public PosnetFiscalPrinter(PrinterSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Opens the device, sends the header, order number and comment, then one line per item and
        /// the closing trend, and opens the drawer. It returns at the first failing checked step
        /// with code 851, 853 or 855, and maps any exception to 756. The trfvinit, trfvhdrexp,
        /// trfvcomment and opendrwr requests use the overload that discards status, so a failure
        /// there does not stop the invoice.
        /// </summary>
        public override ErrorCode PrintInvoice(Invoice invoice)
        {
            try
            {
                ErrorCode deviceError = new ErrorCode();
                if (!InitDevice(out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 851, ("ProbaWydrukuParagonuBladPodczasInicjalizacjiUrzadzenia").TranslateKey()), invoice);

                var paymentFormsValidator = new PosnetPaymentForms(_settings.OnDeliveryPayment);

                var invoicePaymentName = paymentFormsValidator.ToPaymentInvoiceName(invoice.Receipt.PaymentType);

                // A null, empty or "0000-00-00" payment date is sent as an empty pd value;
                // "2024-05-10" would be passed through unchanged.
                var invoicePaymentDate = !string.IsNullOrEmpty(invoice.PaymentDate) && invoice.PaymentDate != "0000-00-00"
                    ? invoice.PaymentDate
                    : "";

                // Parameters are "name,value" pairs separated by "\n". The buyer-name lines are
                // joined with "\r" so they stay inside the single na value. For invoice "A1" and
                // NIP "123" the block starts "nb,A1\nni,NIP:123\nna,...".
                var sOut = "nb," + invoice.InvoiceNr + // numer faktury
                    "\nni,NIP:" + invoice.NIP +
                    "\nna," + string.Join("\r", SplitBuyerData(invoice.CompanyName).ToArray()) +
                    "\npt," + invoicePaymentName + "\nps,1" + "\npd," + invoicePaymentDate;
    
                SendRequest("trfvinit", sOut);

                SendRequest("trfvhdrexp", "zs," + invoice.Receipt.SystemNumber); //numer zamowienia
                // A null comment is treated as an empty string, and the returned lines are joined
                // with "\r" into one nc value.
                SendRequest("trfvcomment", "nc," + string.Join("\r", SplitDataLines(invoice.Comment ?? "", 40, 200).ToArray())); //komentarz


                foreach (ReceiptItem item in invoice.Receipt.Items)
                {
                    // Passing false keeps rebate parameters off invoice lines, so each item is
                    // sent at its gross price after discount.
                    if (!SendTRLine(item, false, out deviceError))
                        return ErrorLogger.AndLog(ErrorCode.From(deviceError, 853, string.Format(("ProbaWydrukuFakturyBladPodczasWysylaniaTRLineTowarXBladZMetodySendTRLineX").TranslateKey(), cs(item.Name) + cs(item.PanelId) + "-" + cs(item.PanelSizeId), deviceError.Code.ToString() + "- " + deviceError.ErrorMessage + ")")), invoice);
                }

                if (!SendInvoiceTRend(invoice, out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 855, ("ProbaWydrukuParagonuBladPodczasWysylaniaTrpaymentcurr").TranslateKey()), invoice);

                SendRequest("opendrwr", "");

                return ErrorCode.None;
            }
            catch (Exception ex)
            {
                return ErrorLogger.AndLog(PosnetErrorCode(756, ("NiespodziewanyBladPodczasProbyWydrukuParagonu").TranslateKey(), ex));
            }
            finally
            {
                // Runs on every exit path, including the early error returns and exceptions, so
                // the handles opened by InitDevice are always released.
                TRUninit();
            }
        }
    }

    /// <summary>
    /// Printer variant that adds an Ethernet connection and builds the invoice from separate
    /// trfvinit, trfvbuyer, trfvnumber and trfvfreedata requests.
    /// </summary>
    public class PosnetFiscalPrinterOnline : PosnetFiscalPrinterBase
    {
        public PosnetFiscalPrinterOnline(PrinterSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// For InternetConnection it creates an Ethernet handle and sets IP and port as string
        /// parameters; any other connection type falls back to the serial setup. SetDebugMode must
        /// follow handle creation because it reads hDevice.
        /// </summary>
        protected override void CreateDeviceHandle()
        {
            switch (_settings.PrinterConnectionType)
            {
                case PrinterConnectionTypes.InternetConnection:
                    hDevice = POS_CreateDeviceHandle(POSNET_INTERFACE_ETH);
                    SetDebugMode();
                    POS_SetDeviceParam(hDevice, POSNET_DEV_PARAM_IP, _settings.PrinterAddressIp);
                    POS_SetDeviceParam(hDevice, POSNET_DEV_PARAM_IPPORT, _settings.PrinterNetworkPort.ToString());
                    break;
                default:
                    base.CreateDeviceHandle();
                    break;
            }
        }

        /// <summary>
        /// Each entry becomes "key,value" and entries are joined with "\n" in the dictionary's
        /// enumeration order; {na:"X", sc:"0"} gives "na,X\nsc,0".
        /// </summary>
        protected string ParametersToString(Dictionary<string, string> parameters)
        {
            return string.Join("\n", parameters.Select(x => x.Key + "," + x.Value));
        }

        /// <summary>
        /// Starts the invoice with no parameters, using the same 100000 wait value as the other
        /// invoice requests.
        /// </summary>
        protected bool BeginFiscalInvoice(out ErrorCode error)
        {
            return SendRequest("trfvinit", "", out error, 100000);
        }

        /// <summary>
        /// na, ni and sc are always sent. ad is added only for a non-null address, and at only when
        /// a style is given. The style is sent as its numeric value, so FontStyle.center becomes
        /// "at,64".
        /// </summary>
        protected bool SetBuyerDataFiscalInvoice(out ErrorCode error, string buyerName, string nip, int section, string buyerAddress = null, FontStyle fontStyle = FontStyle.none)
        {
            var parameters = new Dictionary<string, string> { { "na", buyerName }, { "ni", nip }, { "sc", section.ToString() } };
            if (buyerAddress != null) parameters.Add("ad", buyerAddress);
            if (fontStyle != FontStyle.none) parameters.Add("at", fontStyle.ToString("d"));

            return SendRequest("trfvbuyer", ParametersToString(parameters), out error, 100000);
        }

        /// <summary>
        /// Sends the invoice number with its section, adding the style only when it is not none.
        /// </summary>
        protected bool SetFiscalInvoiceNumber(out ErrorCode error, string number, int section, FontStyle fontStyle = FontStyle.none)
        {
            var parameters = new Dictionary<string, string> { { "nb", number }, { "sc", section.ToString() } };
            if (fontStyle != FontStyle.none) parameters.Add("at", fontStyle.ToString("d"));

            return SendRequest("trfvnumber", ParametersToString(parameters), out error, 100000);
        }

        /// <summary>
        /// A null section leaves sc out entirely rather than sending an empty value.
        /// </summary>
        protected bool SendFreeLineFiscalInvoice(out ErrorCode error, string textLine, int? section = null)
        {
            var parameters = new Dictionary<string, string> { { "tx", textLine } };
            if (section != null) parameters.Add("sc", section.ToString());

            return SendRequest("trfvfreedata", ParametersToString(parameters), out error, 100000);
        }

        /// <summary>
        /// Order: open device, begin invoice, buyer data, invoice number, free text lines, item
        /// lines with rebates allowed, trend, drawer. Failures of the first three invoice requests
        /// stop printing. Free text results are ignored.
        /// </summary>
        public override ErrorCode PrintInvoice(Invoice invoice)
        {
            try
            {
                ErrorCode deviceError = new ErrorCode();
                if (!InitDevice(out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 851, ("ProbaWydrukuParagonuBladPodczasInicjalizacjiUrzadzenia").TranslateKey()), invoice);

                var paymentFormsValidator = new PosnetPaymentForms(_settings.OnDeliveryPayment);

                var invoicePaymentName =
                    paymentFormsValidator.ToPaymentInvoiceName(invoice.Receipt.PaymentType);

                var invoicePaymentDate = !string.IsNullOrEmpty(invoice.PaymentDate) && invoice.PaymentDate != "0000-00-00"
                    ? invoice.PaymentDate
                    : "";

                var sOut = "nb," + invoice.InvoiceNr + // numer faktury
                    "\nni,NIP:" + invoice.NIP +
                    "\nna," + string.Join("\r", SplitBuyerData(invoice.CompanyName).ToArray()) +
                    "\npt," + invoicePaymentName +
                    "\nps,1" +
                    "\npd," + invoicePaymentDate; 

                if (!BeginFiscalInvoice(out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 860, ("ProbaWydrukuFakturyBladPodczasInicjalizacjiFaktury").TranslateKey()), invoice);

                // Buyer-name lines are joined with "\r" into one value. The NIP goes without the
                // "NIP:" prefix used by the other variant, in section 0 and centred.
                if (!SetBuyerDataFiscalInvoice(out deviceError, string.Join("\r", SplitBuyerData(invoice.CompanyName)), invoice.NIP, 0, fontStyle: FontStyle.center))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 861, ("ProbaWydrukuFakturyBladPodczasUstawianiaDanychNabywcyNaFakturze").TranslateKey()), invoice);

                if (!SetFiscalInvoiceNumber(out deviceError, invoice.InvoiceNr, 0, FontStyle.none))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 861, ("ProbaWydrukuFakturyBladPodczasUstawianiaDanychNabywcyNaFakturze").TranslateKey()), invoice);

                // Free text lines below are informational; their status is collected but never
                // checked.
                ErrorCode lineError; //line errors are ignored

                // Section 2 frames the order number with blank lines before and after it.
                SendFreeLineFiscalInvoice(out lineError, string.Empty, 2);
                SendFreeLineFiscalInvoice(out lineError, "NumerZamowieniaSprzedazy".TranslateKey() + ": " + invoice.Receipt.SystemNumber, 2);
                SendFreeLineFiscalInvoice(out lineError, string.Empty, 2);

                // Each comment line is sent as its own free text request, and its error is
                // discarded.
                SplitDataLines(invoice.Comment ?? "", 40, 200).ForEach(line => {
                    ErrorCode tempError;
                    SendFreeLineFiscalInvoice(out tempError, line, 2); });

                SendFreeLineFiscalInvoice(out lineError, string.Empty, 2);

                foreach (ReceiptItem item in invoice.Receipt.Items)
                {
                    // True lets SendTRLine print rebates when the settings and the item's discount
                    // allow it.
                    if (!SendTRLine(item, true, out deviceError))
                        return ErrorLogger.AndLog(ErrorCode.From(deviceError, 853, string.Format(("ProbaWydrukuFakturyBladPodczasWysylaniaTRLineTowarXBladZMetodySendTRLineX").TranslateKey(), cs(item.Name) + cs(item.PanelId) + "-" + cs(item.PanelSizeId), deviceError.Code.ToString() + "- " + deviceError.ErrorMessage + ")")), invoice);
                }

                if (!SendInvoiceTRend(invoice, out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 855, ("ProbaWydrukuParagonuBladPodczasWysylaniaTrpaymentcurr").TranslateKey()), invoice);

                SendRequest("opendrwr", "");

                return ErrorCode.None;
            }
            catch (Exception ex)
            {
                return ErrorLogger.AndLog(PosnetErrorCode(756, ("NiespodziewanyBladPodczasProbyWydrukuParagonu").TranslateKey(), ex));
            }
            finally
            {
                TRUninit();
            }
        }
    }

    /// <summary>
    /// Shared Posnet logic: native bindings, handle management, request sending, item, payment and
    /// end lines, receipts, the connection test and the drawer.
    /// </summary>
    public abstract class PosnetFiscalPrinterBase : FiscalPrinter
    {
        /// <summary>
        /// Interface type codes passed to POS_CreateDeviceHandle; only RS232 and ETH are used here.
        /// </summary>
        protected const int POSNET_INTERFACE_RS232 = 1;
        protected const int POSNET_INTERFACE_USB = 2;
        protected const int POSNET_INTERFACE_ETH = 3;

        /// <summary>
        /// Native call order used by this class: create global handle, set parameters, open local
        /// handle, then per request create, post, wait, read status and destroy, and finally close
        /// and destroy the handles.
        /// </summary>
        [DllImport("libposcmbth.dll")]
        public static extern System.IntPtr POS_CreateDeviceHandle(int deviceType);

        [DllImport("libposcmbth.dll")]
        public static extern void POS_SetDebugFileName(IntPtr hGlobalDevice, [MarshalAs(UnmanagedType.LPTStr)]string desktopName);

        /// <summary>
        /// All bits set, passed as the debug level when Config.PrinterDebug is on.
        /// </summary>
        protected const uint POSNET_DEBUG_ALL = 0xFFFFFFFF;
        [DllImport("libposcmbth.dll")]
        public static extern void POS_SetDebugLevel(IntPtr hGlobalDevice, uint debugLevel);

        /// <summary>
        /// Parameter codes for POS_SetDeviceParam; each value is passed as an ANSI string.
        /// </summary>
        protected const uint POSNET_DEV_PARAM_COMSETTINGS = 0x00020001;
        protected const uint POSNET_DEV_PARAM_IP = 0x00020005;
        protected const uint POSNET_DEV_PARAM_IPPORT = 0x00020006;

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_SetDeviceParam(IntPtr hDevice, uint paramCode, [MarshalAs(UnmanagedType.LPStr)]string paramValue);

        [DllImport("libposcmbth.dll")]
        public static extern IntPtr POS_OpenDevice(IntPtr hGlobalDevice);

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_CloseDevice(IntPtr hLocalDevice);

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_DestroyDeviceHandle(IntPtr hGlobalDevice);

        [DllImport("libposcmbth.dll")]
        public static extern IntPtr POS_CreateRequest(IntPtr hLocalDevice, [MarshalAs(UnmanagedType.LPStr)]string command);

        [DllImport("libposcmbth.dll")]
        public static extern IntPtr POS_CreateRequestEx(IntPtr hLocalDevice, [MarshalAs(UnmanagedType.LPStr)]string command, [MarshalAs(UnmanagedType.LPStr)] string parameters);

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_PushRequestParam(IntPtr hRequest, [MarshalAs(UnmanagedType.LPStr)]string param_name, [MarshalAs(UnmanagedType.LPStr)]string param_value);

        /// <summary>
        /// Mode 0 is used for every request this class posts.
        /// </summary>
        protected const int POSNET_REQMODE_SPOOL = 0;

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_PostRequest(IntPtr hRequest, byte mode);

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_WaitForRequestCompleted(IntPtr hRequest, uint timeout);

        /// <summary>
        /// Only status 0 counts as success; any other request status is reported as a failure with
        /// its value in hex.
        /// </summary>
        protected const uint POSNET_STATUS_OK = 0x0;

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_GetRequestStatus(IntPtr hRequest);

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_DestroyRequest(IntPtr hRequest);

        [DllImport("libposcmbth.dll")]
        public static extern uint POS_GetError(IntPtr hLocalDevice);

        /// <summary>
        /// Returns a pointer to an ANSI message that InitDevice reads with Marshal.PtrToStringAnsi.
        /// </summary>
        [DllImport("libposcmbth.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr POS_GetErrorString(uint code, [MarshalAs(UnmanagedType.LPStr)] string lang);

        /// <summary>
        /// Global handle from CreateDeviceHandle and local handle from POS_OpenDevice; IntPtr.Zero
        /// means no handle. Every operation assigns both again through InitDevice.
        /// </summary>
        protected IntPtr hDevice = IntPtr.Zero;
        protected IntPtr hLocalDevice = IntPtr.Zero;
        /// <summary>
        /// Starts as '\0' and changes only through ForceVatSymbol. It is passed to product-name and
        /// VAT-symbol mapping for every item line.
        /// </summary>
        private Char ForcedVatSymbol = '\0';

        public PosnetFiscalPrinterBase(PrinterSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Nothing is opened here; each operation opens the device itself through InitDevice.
        /// </summary>
        public override void InitializePrinter()
        { } // not used for posnet

        /// <summary>
        /// Closes the local handle before destroying the global one it came from. The fields keep
        /// their old values afterwards, and the next InitDevice overwrites them. It always returns
        /// true.
        /// </summary>
        protected bool TRUninit()
        {
            if (hLocalDevice != IntPtr.Zero)
                POS_CloseDevice(hLocalDevice);
            
            if (hDevice != IntPtr.Zero)
                POS_DestroyDeviceHandle(hDevice);

            return true;
        }

        public override bool SupportsCustomPaymentForm()
        {
            return true;
        }

        /// <summary>
        /// Default serial setup; for port "COM3" the settings string is "COM3,9600,8,N,1,S".
        /// </summary>
        protected virtual void CreateDeviceHandle()
        {
            hDevice = POS_CreateDeviceHandle(POSNET_INTERFACE_RS232);
            SetDebugMode();
            POS_SetDeviceParam(hDevice, POSNET_DEV_PARAM_COMSETTINGS, string.Format("{0},9600,8,N,1,S", _settings.FiscalPrinterPort));
        }

        /// <summary>
        /// Must run before SendRequest or TRInit, which both use hLocalDevice. If opening fails,
        /// the last error is read from the global handle, its text is requested in "pl", and the
        /// error is logged with code 758.
        /// </summary>
        protected bool InitDevice(out ErrorCode error)
        {
            CreateDeviceHandle();
            
            hLocalDevice = POS_OpenDevice(hDevice);
            if (hLocalDevice == IntPtr.Zero)
            {
                uint posError = POS_GetError(hDevice);
                IntPtr posErrorPtr = POS_GetErrorString(posError, "pl");
                string posErrorString = Marshal.PtrToStringAnsi(posErrorPtr);
                error = ErrorLogger.AndLog(PosnetErrorCode(758, ("BladInicjalizacjiUrzadzenia").TranslateKey() + ": " + String.Format("errStrPtr: {0}. errstr: {1}", posErrorPtr, posErrorString)));
                return false;
            }
                
            error = ErrorCode.None;
            return true;
        }

        /// <summary>
        /// Turns on full library debugging only when Config.PrinterDebug is set; it needs hDevice
        /// already created.
        /// </summary>
        protected void SetDebugMode()
        {
            if (Config.PrinterDebug)
            {
                POS_SetDebugLevel(hDevice, POSNET_DEBUG_ALL);
            }
        }

        /// <summary>
        /// Opens a receipt transaction with trinit and bm=1, waiting up to 2000 for completion. Any
        /// non-OK status becomes error 119 with the status in hex. The hLocalDevice parameter hides
        /// the field of the same name.
        /// </summary>
        private bool TRInit(IntPtr hLocalDevice, out ErrorCode error)
        {
            uint t4 = 0;
            IntPtr InitRequest = POS_CreateRequest(hLocalDevice, "trinit");
            POS_PushRequestParam(InitRequest, "bm", "1");
            POS_PostRequest(InitRequest, POSNET_REQMODE_SPOOL);
            POS_WaitForRequestCompleted(InitRequest, 2000);
            t4 = POS_GetRequestStatus(InitRequest);
            if (t4 != POSNET_STATUS_OK)
            {
                error = ErrorLogger.AndLog(PosnetErrorCode(119, ("BladW").TranslateKey() + " TRInit. stat: " + t4.ToString("X")));
                return false;
            }
            POS_DestroyRequest(InitRequest);
                
            error = ErrorCode.None;
            return true;
        }

        /// <summary>
        /// Convenience overload that drops the error, so callers cannot see a failure; it uses the
        /// default timeout.
        /// </summary>
        protected bool SendRequest(string command, string parameters)
        {
            ErrorCode error;
            return SendRequest(command, parameters, out error);
        }


        /// <summary>
        /// Creates the request with its whole parameter block, posts it in spool mode, waits up to
        /// timeout and checks the status. A non-OK status is logged with code 758 together with the
        /// command and parameters. The finally block destroys the request even when a call throws.
        /// </summary>
        protected bool SendRequest(string command, string parameters, out ErrorCode error, uint timeout = 100000)
        {
            IntPtr ptrResult = IntPtr.Zero;
            try
            {
                ptrResult = POS_CreateRequestEx(hLocalDevice, command, parameters);
                POS_PostRequest(ptrResult, POSNET_REQMODE_SPOOL);
                POS_WaitForRequestCompleted(ptrResult, timeout);

                uint resultStatus = POS_GetRequestStatus(ptrResult);
                if (resultStatus != POSNET_STATUS_OK)
                {
                    error = ErrorLogger.AndLog(PosnetErrorCode(758, ("BladPrzesyluZadania").TranslateKey() + ". " + ("Status").TranslateKey() + ": " + resultStatus.ToString("X")), command, parameters);
                    return false;
                }

                error = ErrorCode.None;
                return true;
            }
            finally
            {
                if (ptrResult != IntPtr.Zero)
                {
                    POS_DestroyRequest(ptrResult);
                }
            }
        }

        /// <summary>
        /// Builds and sends one trline. Amounts are multiplied by 100 and formatted with no
        /// fractional digits. With rebates on, a price before discount of 12.50 and a gross price
        /// of 10.00 give pr,1250 plus rw from CalculateRebateForReceiptItem times 100. Without
        /// rebates the line carries pr,1000 only.
        /// </summary>
        protected bool SendTRLine(ReceiptItem item, bool isRebateSupport, out ErrorCode error)
        {
           
            String LineParams = "";
            // Templates: na name, il quantity, vt VAT symbol, pr price. The rebate form adds rn
            // with no value and rw with the rebate amount.
            String LineWithRebatesParams = "na,{0}\nil,{1}\nvt,{2}\npr,{3}\nrn\nrw,{4}";
            String LineNoRebatesParams = "na,{0}\nil,{1}\nvt,{2}\npr,{3}";
            // A rebate line needs all three: the PrintRebates setting, a caller that allows
            // rebates, and a price before discount strictly above the final gross price.
            bool rebate = _settings.PrintRebates && isRebateSupport && item.PriceGrossBeforeDiscount - item.PriceGross > 0;

            var productName = Config.GetFinalProductName(item, ForcedVatSymbol, MaxLineLength, item.Parent.AsZero, _settings.IdentifyReceiptItems);
            // Slashes in the mapped product name are sent as spaces.
            productName = productName.Replace('/', ' ');

            String vatId = _settings.GetVatSymbolNewPosnet(item, ForcedVatSymbol);
            
            // Only a "-oo" found after the first character counts; the marker and what follows it
            // are dropped.
            if (productName.IndexOf("-oo") > 0) // removing -oo from product name
            {
                productName = productName.Substring(0, productName.IndexOf("-oo")).TrimEnd();
            }

            // An unmapped VAT rate stops the line with code 19 before any request is sent.
            if (string.IsNullOrEmpty(vatId))
            {
                error = ErrorLogger.AndLog(PosnetErrorCode(19, ("BladPodczasMapowaniaStawkiVAT").TranslateKey()));
                return false;
            }

            // A comma decimal separator from the current culture is turned into a dot, so 1,5
            // becomes "1.5".
            String quantity = item.Quantity.ToString().Replace(',', '.');

            if (!rebate)
            {
                String price = (item.PriceGross * 100).ToString("0.");
                LineParams = String.Format(LineNoRebatesParams, productName, quantity, vatId, price);
            }
            else
            {
                String rebatePrice = (FiscalPrinter.CalculateRebateForReceiptItem(item) * 100).ToString("0.");
                String price = (item.PriceGrossBeforeDiscount * 100).ToString("0.");
                LineParams = String.Format(LineWithRebatesParams, productName, quantity, vatId, price, rebatePrice);

            }

            bool retval = SendRequest("trline", LineParams, out error);
            return retval;
        }

        /// <summary>
        /// Sends the total in hundredths as both to and fp; a total of 23.40 gives
        /// "to,2340\nfp,2340".
        /// </summary>
        private bool SendTRend(Receipt receipt, out ErrorCode error)
        {
            String amount = (receipt.TotalPaid * 100).ToString("0.");
            String TRPaymentParams = String.Format("to,{0}\nfp,{1}", amount, amount);
            return SendRequest("trend", TRPaymentParams, out error);
        }
                
        /// <summary>
        /// Maps the receipt's payment type to a numeric code (ty) and a name through
        /// PosnetPaymentForms and logs the conversion. re is fixed at 0 and wa carries the total in
        /// hundredths. The na name is appended only when non-empty, before the placeholders are
        /// filled.
        /// </summary>
        private bool SendTRPayment(Receipt receipt, out ErrorCode error)
        {
            String TRPaymentParameters = "ty,{0}\nre,0\nwa,{1}";
            String TRPaymentNamedParameters = "wc,{0}\nra,{1}\nna,GBP\nsb,GBP";
            
            var paymentFormsValidator = new PosnetPaymentForms(_settings.OnDeliveryPayment);
            int formOfPayment = paymentFormsValidator.ToInt(receipt.PaymentType);
            var formOfPaymentName = paymentFormsValidator.ToPaymentName(receipt.PaymentType);

            var paymentFormLogger = PaymentFormErrorsLoggerFactory.GetLogger();
            paymentFormLogger.LogFormat("Posnet. " + ("FormaPlatnosciXSkonwertowanaDoPostaciNastepujacychParametrowKodXNazwaFormyPlatnosciX").TranslateKey(), receipt.PaymentType, formOfPayment, formOfPaymentName ?? string.Empty);

            if (formOfPaymentName.Length > 0)
            {
                TRPaymentParameters = TRPaymentParameters + "\nna," + formOfPaymentName;
            }

            String amount = (receipt.TotalPaid * 100).ToString("0.");
            String TRFormatted = String.Format(TRPaymentParameters, formOfPayment, amount);
            return SendRequest("trpayment", TRFormatted, out error);
        }

        /// <summary>
        /// Turns null into an empty string so item names and ids can be joined into error messages.
        /// </summary>
        protected String cs(String str)
        {
            return str == null ? String.Empty : str;
        }

        /// <summary>
        /// Order: open device, optional ftrcfg with the system number, trinit, optional trnipset,
        /// item lines, trpayment, trend, drawer. ftrcfg, trnipset and opendrwr do not check status.
        /// The checked steps return codes 851 to 855, and exceptions return 756.
        /// </summary>
        public override ErrorCode PrintReceipt(Receipt receipt)
        {
            try
            {
                ErrorCode deviceError = new ErrorCode();
                if (!InitDevice(out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 851, ("ProbaWydrukuParagonuBladPodczasInicjalizacjiUrzadzenia").TranslateKey()), receipt);

                if (!String.IsNullOrEmpty(receipt.SystemNumber))
				{
					SendRequest("ftrcfg", "sn,"+receipt.SystemNumber );
				}                

                if (!TRInit(hLocalDevice, out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 852, ("ProbaWydrukuParagonuBladPodczasWysylaniaTRInit").TranslateKey()), receipt);

                // The buyer NIP is sent only when the PrintPurchasersNip setting is on and the
                // receipt carries a non-empty NIP.
                if (_settings.PrintPurchasersNip && !String.IsNullOrEmpty(receipt.purchaserNip))
                {
                    SendRequest("trnipset", "ni,"+receipt.purchaserNip);
                }

                foreach (ReceiptItem item in receipt.Items)
                {
                    if (!SendTRLine(item, true,  out deviceError))
                        return ErrorLogger.AndLog(ErrorCode.From(deviceError, 853, string.Format(("ProbaWydrukuParagonuBladPodczasWysylaniaTRLineTowarXBladZMetodySendTRLineX").TranslateKey(), cs(item.Name) + cs(item.PanelId) + "-" + cs(item.PanelSizeId), deviceError.Code.ToString() + "- " + deviceError.ErrorMessage + ")")), receipt);
                }

                if(!SendTRPayment(receipt, out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 854, ("ProbaWydrukuParagonuBladPodczasWysylaniaTrpayment").TranslateKey()), receipt);

                if (!SendTRend(receipt, out deviceError))
                    return ErrorLogger.AndLog(ErrorCode.From(deviceError, 855, ("ProbaWydrukuParagonuBladPodczasWysylaniaTrpaymentcurr").TranslateKey()), receipt);

                SendRequest("opendrwr", "");

                return ErrorCode.None;
            }
            catch (Exception ex)
            {
                return ErrorLogger.AndLog(PosnetErrorCode(756, ("NiespodziewanyBladPodczasProbyWydrukuParagonu").TranslateKey(), ex));
            }
            finally
            {
                TRUninit();
            }
        }

        /// <summary>
        /// An init failure, already logged by InitDevice, is returned with its code replaced by
        /// 757. A failed rtcget with a 5000 wait is recoded 758 and logged, and an exception
        /// returns 760.
        /// </summary>
        public override ErrorCode TestFiscalPrinterConnection()
        {
            try
            {
                ErrorCode error;
                if (!InitDevice(out error))
                {
                    error.Code = 757;
                    return error;
                }

                if (!SendRequest("rtcget", "", out error, 5000))
                {
                    error.Code = 758;
                    return ErrorLogger.AndLog(error);
                }

                return ErrorCode.None;
            }
            catch (Exception ex)
            {
                return ErrorLogger.AndLog(PosnetErrorCode(760, ("NiespodziewanyBladPodczasTestuPolaczeniaZDrukarka").TranslateKey(), ex));
            }
            finally
            {
                TRUninit();
            }
        }
        /// <summary>
        /// Invoices send only the total as to, with no fp and no trpayment request, unlike
        /// SendTRend for receipts.
        /// </summary>
        protected bool SendInvoiceTRend(Invoice invoice, out ErrorCode error)
        {
            String amount = (invoice.Receipt.TotalPaid * 100).ToString("0.");
            String TRPaymentParams = String.Format("to,{0}", amount);
            return SendRequest("trend", TRPaymentParams, out error);
        }

        /// <summary>
        /// Returned by GetDriverName and attached to every ErrorCode built by PosnetErrorCode.
        /// </summary>
        public static readonly String DriverName = "PosnetFiscalPrinter";

        /// <summary>
        /// Values are powers of two and are sent as their decimal number in the at parameter.
        /// </summary>
        public enum FontStyle
        {
            none = 0, wideFont = 1, highFont = 2, stress = 4, italics = 8, bold = 16, negative = 32, center = 64
        }

        /// <summary>
        /// Nothing to close here, because TRUninit releases the handles after each operation.
        /// </summary>
        public override void ClosePrinter()
        {
        }

        public override string GetDriverName()
        {
            return DriverName;
        }

        /// <summary>
        /// The symbol stays in effect for every later item line sent by this instance.
        /// </summary>
        public override void ForceVatSymbol(Char symbol)
        {
            ForcedVatSymbol = symbol;
        }

        /// <summary>
        /// Init and send failures return codes 762 and 763 directly, without ErrorLogger.AndLog.
        /// Exceptions are logged with 764.
        /// </summary>
        public override ErrorCode OpenDrawer()
        {
            try
            {
                ErrorCode deviceError;
                if (!InitDevice(out deviceError))
                    return ErrorCode.From(deviceError, 762, "Error while Init device");

                ErrorCode error;
                if (!SendRequest("opendrwr", "", out error))
                    return ErrorCode.From(error, 763, "Error while sending request");

                return ErrorCode.None;
            }
            catch (Exception ex)
            {
                return ErrorLogger.AndLog(PosnetErrorCode(764, ("NiespodziewanyBladWTrakcieOperacjiOtwieraniaSzuflady").TranslateKey(), ex));
            }
            finally
            {
                TRUninit();
            }
        }

        /// <summary>
        /// Uses the constructor taking the exception only when one is supplied, and tags both forms
        /// with DriverName.
        /// </summary>
        public ErrorCode PosnetErrorCode(int errorCode, String errorMessage, Exception exception = null)
        {
            return exception != null ?
                new ErrorCode(errorCode, errorMessage, exception, DriverName) :
                new ErrorCode(errorCode, errorMessage, DriverName);
        }
    }
}
