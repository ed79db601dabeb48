/*
 * Answers one HTTP request that was received through an HttpListener by driving fiscal printers,
 * PDF document printers and a remote document service. GetParameters runs first: it reads the
 * form-encoded POST body into _action, _data, UniqueKey and redirectUrl and checks the key.
 * TakePrintingAction then branches on _action, and ReturnToBrowser writes the outcome as JSON, as
 * HTML or as a redirect; ProcessRequest chains these last two. The printer field is shared by most
 * methods. A typical print path resolves and initializes a printer, validates and corrects the
 * document, prints it, waits a second and closes the printer. The *FromJson entry points build a
 * context-less worker, so they only reach methods that never touch the response.
 */
using AACE.Localization;
using FENROREX.Fiskalizator.Common.Api;
using FENROREX.Fiskalizator.Common.Api.Json;
using FENROREX.Fiskalizator.Common.Json;
using FENROREX.Fiskalizator.Common.PrinterGetDocumentsService;
using FENROREX.Fiskalizator.Common.PrinterServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace FENROREX.Fiskalizator.Common.Service
{
    /// <summary>
    /// Holds the state of a single request, so one instance is used per HttpListenerContext. The
    /// printer field is read and overwritten by many of the methods below, and their results depend
    /// on what an earlier call left in it.
    /// </summary>
    public class HttpWorker
    {
        /// <summary>
        /// The listener context used for reading the request and writing the reply. It is null when
        /// a worker is built by PrintReceiptFromJson, PrintInvoiceFromJson or
        /// PrintDocumentFromJson, which then make Port null and leave the Return* methods unusable.
        /// </summary>
        private HttpListenerContext context;
        /// <summary>
        /// Taken from the "action" form field by GetParameters, and it selects the branch in
        /// TakePrintingAction. It is also echoed back in the redirect query string.
        /// </summary>
        public string _action;
        /// <summary>
        /// Taken from the "key" form field. GetParameters rejects the request when
        /// Config.IsKeyValid refuses it, and PrintPDFFromJSON(MakeSoap) checks it again.
        /// </summary>
        public string UniqueKey;
        /// <summary>
        /// When non-null, ReturnToBrowser answers with a redirect carrying the result in the query
        /// string instead of a response body. GetParameters resets it at the start of every
        /// request.
        /// </summary>
        public string redirectUrl = null;
        /// <summary>
        /// The whole POST body after one URL-decode. It is filled only on the decode-twice path of
        /// GetParameters.
        /// </summary>
        public string body;
        /// <summary>
        /// Payload of the "data" form field: JSON for the print actions, or a short VAT token such
        /// as "23" for the test-print actions.
        /// </summary>
        public string _data;
        /// <summary>
        /// Sends body as a UTF-8 POST using the process's default credentials and returns the
        /// trimmed response text. result is false and the return value is null only when
        /// GetResponse yields null; HTTP error statuses surface as a WebException thrown by
        /// GetResponse and are not caught here.
        /// </summary>
        public static string HttpPost(string uri, string body, out bool result)
        {
            WebRequest req = WebRequest.Create(uri);
            req.ContentType = "text/html;  charset=utf-8";
            req.UseDefaultCredentials = true;
            req.Method = "POST";

            byte[] postBytes = Encoding.UTF8.GetBytes(body);
            Stream requestStream = null;
            // ContentLength must be set before the request stream is opened, because the stream is
            // sized from it.
            req.ContentLength = postBytes.Length;
            requestStream = req.GetRequestStream();
            requestStream.Write(postBytes, 0, postBytes.Length);
            requestStream.Close();
            requestStream.Flush();
            WebResponse webResponse = req.GetResponse();
            if (webResponse == null)
            {
                result = false;
                return null;
            }
            StreamReader responseReader = new StreamReader(webResponse.GetResponseStream());
            result = true;
            // Surrounding whitespace and newlines are trimmed, so callers compare the bare
            // response text.
            String str = responseReader.ReadToEnd().Trim();
            return str;

        }
        public bool Synchronous = true;
        /// <summary>
        /// Set to true by GetParameters for a CORS preflight (OPTIONS) request. The reply methods
        /// then send no body, and ReturnToBrowser skips the redirect status and Location header.
        /// </summary>
        public bool options = false;

        /// <summary>
        /// Last receipt parsed by TakePrintingAction for the PrintReceipt action; the next two
        /// fields hold the same for makeSoapRequest and PrintInvoice.
        /// </summary>
        private Receipt Receipt = null;
        private MakeSoap MakeSoap = null;
        private Invoice Invoice = null;
        /// <summary>
        /// Printer currently in use by this worker. Methods that test it for null reuse whatever
        /// instance an earlier call left here. GetFiscalPrinterForTestPrint clears it first, and
        /// the batch methods replace it per document.
        /// </summary>
        public FiscalPrinter printer = null;
        public HttpWorker(HttpListenerContext context)
        {
            this.context = context;
        }

        public int? Port => context?.Request?.LocalEndPoint != null ? (int?)context.Request.LocalEndPoint.Port : null;

        public HttpWorker(HttpListenerContext context, bool pSynchronous)
        {
            this.context = context;
            this.Synchronous = pSynchronous;
        }

        /// <summary>
        /// Stamps the result with the current server time and optionally logs it, then replies.
        /// With no redirect, an ErrorsCode goes out as JSON and any other result only as its
        /// message wrapped in HTML. With a redirect, the outcome goes into the query string of a
        /// 301 Location. Every path that does not throw returns true.
        /// </summary>
        public bool ReturnToBrowser(IErrorCode result)
        {
            ///czas potrzebny kasie na weryfikacje podpisu
            DateTime dateTime = PanelHelper.GetCurrentServerTime(Config.ShopName, true);
            // Whole seconds since the Unix epoch; the cast drops the fraction, so 00:01:40.9 on
            // the first day of 1970 gives 100. This is set before the logging below, so the logged
            // response includes it.
            result.Timestamp = (int)dateTime.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;

            if (Config.LogPrinterRequest)
                LogRequestHelper.Log(LogType.Response, JsonConvert.SerializeObject(result));

            if (redirectUrl == null)
            {
                // Only a multi-error result gets a JSON body. A single ErrorCode loses its code
                // and success flag here and reaches the client only as text.
                if (result is ErrorsCode)
                    ReturnJson(result as ErrorsCode);
                else
                    ReturnHTML(result.ErrorMessage);
                return true;
            }

            // PostResult carries key, action, success flag, code and message; its ToString form is
            // appended after "?" to redirectUrl.
            HttpRequestParameters.PostResult pr = new HttpRequestParameters.PostResult(UniqueKey, _action, result.Success, result.Code, result.ErrorMessage);

            string results = pr.ToString();

            // A preflight request gets neither the 301 status nor the Location header; it is only
            // closed.
            if (options == false)
            {
                context.Response.Headers.Clear();
                context.Response.StatusCode = (int)HttpStatusCode.MovedPermanently;
                if (redirectUrl != null)
                {
                    context.Response.AddHeader("Location", redirectUrl + "?" + results);
                }
            }

            context.Response.Close();

            return true;
        }

        /// <summary>
        /// The status is 200 for every outcome, so success or failure is carried only inside the
        /// serialized JSON body.
        /// </summary>
        public void ReturnJson(ErrorsCode result)
        {
            context.Response.StatusCode = (int)HttpStatusCode.OK;
            // A preflight reply gets no body, only a text/plain content type, before the response
            // is closed.
            if (options == false)
            {
                context.Response.ContentType = "application/json";
                byte[] buffer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
                // The length is the UTF-8 byte count rather than the character count, so
                // multi-byte characters in messages are sized correctly.
                context.Response.ContentLength64 = buffer.Length;
                context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                context.Response.OutputStream.Close();
            } else
            {
                context.Response.ContentType = "text/plain";
            }
            context.Response.Close();
        }

        /// <summary>
        /// Replies with status 200 and txt wrapped in minimal html/body markup, or with an empty
        /// text/plain reply for a preflight.
        /// </summary>
        public void ReturnHTML(string txt)
        {
            context.Response.StatusCode = (int)HttpStatusCode.OK;
            if (options == false)
            {
                context.Response.ContentType = "text/html";
                string str = "<html><body>" + txt + "</html></body>";
                byte[] buffer = Encoding.UTF8.GetBytes(str);
                context.Response.ContentLength64 = buffer.Length;
                context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                context.Response.OutputStream.Close();
            }
            else
            {
                context.Response.ContentType = "text/plain";
            }
            context.Response.Close();
        }

        /// <summary>
        /// Replies with the text of a file at a fixed path as XML with status 200. File.ReadAllText
        /// throws when the file is missing, and that exception reaches the caller before any part
        /// of the reply is sent.
        /// </summary>
        public void ReturnForSoap()
        {
            context.Response.ContentType = "text/xml";
            context.Response.StatusCode = (int)HttpStatusCode.OK;
            string file = File.ReadAllText(@"d:\htmltest\soapresponse.txt");
            byte[] buffer = Encoding.UTF8.GetBytes(file);
            context.Response.ContentLength64 = buffer.Length;
            context.Response.OutputStream.Write(buffer, 0, buffer.Length);
            context.Response.OutputStream.Close();
            context.Response.Close();
        }

        /// <summary>
        /// Reads the request into the fields and checks it. OPTIONS returns success with options
        /// set; GET returns code 101 when the URL contains "certificate" and 100 otherwise; only
        /// POST goes on to parse the body. Missing action or key gives 102, and a key rejected by
        /// Config.IsKeyValid gives 103.
        /// </summary>
        public ErrorCode GetParameters()
        {
            redirectUrl = null;

            // CORS headers are added before anything else, so every reply, including errors and
            // the preflight, can be read by a browser page served from another origin.
            context.Response.AddHeader("Access-Control-Allow-Origin", "*");
            context.Response.AddHeader("Access-Control-Allow-Headers", "x-requested-with");
            switch (context.Request.HttpMethod)
            {
                case "OPTIONS":
                    // A preflight carries no form data, so key validation is skipped and the empty
                    // success result lets ReturnToBrowser close the reply.
                    options = true;
                    return ErrorCode.None;
                case "POST":
                    break;
                case "GET":
                    if (context.Request.RawUrl.Contains("certificate"))
                        return new ErrorCode(101, "Udalo sie zaakceptowac certyfikat", "");
                    else
                        return ErrorLogger.AndLog(new ErrorCode(100, LocExtensions.TranslateKey("BledneZapytanie"), ""));
                default:
                    return ErrorLogger.AndLog(new ErrorCode(100, LocExtensions.TranslateKey("BledneZapytanie"), ""));
            }

            // The whole body is read into one string; the form fields are extracted from it below.
            string postData = new StreamReader(context.Request.InputStream).ReadToEnd();

            NameValueCollection post = System.Web.HttpUtility.ParseQueryString(postData);

            _action = post["action"];

            // These three actions are read from a single decode. Any other action is decoded
            // twice: the raw body is URL-decoded and then parsed again. For example, a body
            // "action%3DPrintReceipt%26data%3D5" has no action field after the first parse, but
            // after UrlDecode it becomes action=PrintReceipt and data=5. The branch is chosen by
            // what the first parse found.
            if (_action == "makeSoapRequest" || _action == "PrintInvoice" || _action == "PrintDocument")
            {
                redirectUrl = post["redirect"];

                _data = post["data"];

                UniqueKey = post["key"];
            } else
            {
                body = HttpUtility.UrlDecode(postData);

                post = HttpUtility.ParseQueryString(body);

                redirectUrl = post["redirect"];

                _action = post["action"];

                _data = post["data"];

                UniqueKey = post["key"];
            }

            // The request log is written from whichever parse was kept above, so it shows the
            // values the rest of the worker will use.
            if (Config.LogPrinterRequest)
            {
                var input = new Dictionary<string, string>();
                input.Add("redirect_url", post["redirect"]);
                input.Add("action", post["action"]);
                input.Add("data", post["data"]);
                input.Add("key", post["key"]);

                LogRequestHelper.Log(LogType.Request, JsonConvert.SerializeObject(input));
            }

            // Action and key are both required. The key is then checked against the configuration,
            // and a missing key is reported as 102 before it can be reported as 103.
            if (_action == null || UniqueKey == null)
            {
                return ErrorLogger.AndLog(new ErrorCode(102, LocExtensions.TranslateKey("BledneParametryWywolania"), ""));
            }
            else if (!Config.IsKeyValid(UniqueKey))
                return ErrorLogger.AndLog(new ErrorCode(103, LocExtensions.TranslateKey("BledneParametryWywolania"), ""));

            return ErrorCode.None;
        }
        /// <summary>
        /// Resolves the printer by the port in the document's Printer URL or bare port number, and
        /// wraps the single result for merging into a batch.
        /// </summary>
        public ErrorsCode TestPrinterConnection(MakePrintDocument makePrintDocument)
        {
            return new ErrorsCode(TestPrinterConnection(true, null, GetPortFromUrl(makePrintDocument.Printer)));
        }

        /// <summary>
        /// Uses the port of the incoming request, so it needs a worker built with a listener
        /// context.
        /// </summary>
        public ErrorCode TestPrinterConnection()
        {
            return TestPrinterConnection(true, null, Port.Value);
        }

        /// <summary>
        /// Looks for the printer configured on port first; any exception during that lookup is
        /// ignored so the fallback can still run. Only when printer is still null are
        /// printerSettings used; with no settings at all the thrown exception becomes code 124. The
        /// finally block waits one second and closes the printer on every path.
        /// </summary>
        public ErrorCode TestPrinterConnection(bool readFromPort, PrinterSettings printerSettings, int port = 0)
        {
            try
            {
                EventLogger.Log.Debug("Test printer connection");
                EventLogger.Log.WriteInformation("HTTP: TestPrinterConnection");
                // The factory's default file is loaded before any printer is built from settings.
                FiscalPrintersFactory.Instance.LoadDefaultFile();
                EventLogger.Log.WriteInformation("HTTP: Test Printer Connection");

                if (readFromPort)
                {
                    try
                    {
                        PrinterSettings printerSettings1 = Config.PrintersSettings.FetchByPort(port);
                        if (printerSettings1 != null)
                        {
                            printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(printerSettings1);
                            printer.InitializePrinter();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // When the port lookup found nothing, an instance left in printer by an earlier
                // call is tested instead of building a new one.
                if (printer == null)
                {
                    if (printerSettings == null)
                        throw new Exception("Can't fetch printer. PrinterSettings is null in GetFiscalPrinterForTestPrint");
                    printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(printerSettings);
                    printer.InitializePrinter();
                }

                ErrorCode result = printer.TestFiscalPrinterConnection();
                EventLogger.Log.Debug("Test Printer Connection over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                return new ErrorCode(124, ex);
            }
            finally
            {
                // This one-second pause also runs after a success, so each connection test takes
                // at least a second. If printer is still null, ClosePrinter throws, the exception
                // is swallowed, and GC.Collect is skipped.
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                    GC.Collect();
                }
                catch { }
            }
        }

        /// <summary>
        /// Printer registered for the request's local port. This is null when there is no context;
        /// callers that call InitializePrinter on a null result throw, and that exception is caught
        /// by the enclosing handler.
        /// </summary>
        FiscalPrinter CurrentPrinter
        {
            get
            {
                if (!Port.HasValue)
                    return null;
                return FiscalPrintersFactory.Instance.GetByPort(Port.Value);
            }
        }

        /// <summary>
        /// The argument is passed to GetByComPort, so this looks a printer up by its serial port
        /// name, not by the HTTP port.
        /// </summary>
        public FiscalPrinter GetCurrentPrinterByMyPort(string port)
        {
            return FiscalPrintersFactory.Instance.GetByComPort(port);
        }

        /// <summary>
        /// Builds and initializes a printer from the given settings, opens its cash drawer, and
        /// returns that result or code 124 on an exception. After the call it waits one second and
        /// closes the printer. The factory's default file is loaded here after the printer is
        /// built, the reverse of GetPrinterInstance.
        /// </summary>
        public ErrorCode OpenDrawer(PrinterSettings printerSettings)
        {
            try
            {
                EventLogger.Log.Debug("Open drawer");
                EventLogger.Log.WriteInformation("HTTP: Open drawer");
                printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(printerSettings);
                printer.InitializePrinter();
                FiscalPrintersFactory.Instance.LoadDefaultFile();
                EventLogger.Log.WriteInformation("HTTP: Open drawer");
                ErrorCode result = printer.OpenDrawer();
                EventLogger.Log.Debug("Open drawer over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                return new ErrorCode(124, ex);
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Prints each receipt in order through PrintReceipt with fresh printer instances and
        /// collects only the failures. An empty Errors list means every receipt printed. Each
        /// receipt includes a one-second pause, so n receipts take at least n seconds.
        /// </summary>
        public ErrorsCode PrintReceipts(PrinterSettings printerSettings, List<Receipt> receipts)
        {
            ErrorsCode errors = new ErrorsCode();
            foreach (var receipt in receipts)
            {
                var error = PrintReceipt(printerSettings, receipt);
                if (!error.Success)
                    errors.Errors.Add(error);
            }
            return errors;
        }

        /// <summary>
        /// Builds a new printer from the settings, checks the receipt, lets ReceiptCorrector adjust
        /// it, and only then prints. A validation or correction failure returns before the printer
        /// receives anything, and any exception becomes code 125. The finally block pauses, closes
        /// and collects on every path.
        /// </summary>
        public ErrorCode PrintReceipt(PrinterSettings printerSettings, Receipt receipt)
        {
            try
            {
                EventLogger.Log.WriteInformation("HTTP: PrintReceipt");
                printer = GetPrinterInstance(printerSettings);
                ErrorCode error = ValidateReceipt(receipt);
                // ValidateReceipt returns null on success, so the check is for null rather than
                // for a failed Success flag.
                if (error != null)
                    return error;

                // The corrector is told whether this printer prints rebates and works on the
                // receipt object itself. Its result is checked for Success before printing.
                ReceiptCorrector correctorForReceipt = new ReceiptCorrector(receipt, printer.PrintRebates);
                ErrorCode correction = correctorForReceipt.Process();

                if (!correction.Success)
                {
                    return correction;
                }
                ErrorCode result = printer.PrintReceipt(receipt);
                EventLogger.Log.Debug("Print Receipt over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError("125 " + ex.FullMessage());
                return ErrorLogger.AndLog(new ErrorCode(125, ex.FullMessage()));
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
                GC.Collect();
            }
        }

        /// <summary>
        /// Same sequence as PrintReceipt(settings, receipt), but checks the invoice with
        /// ValidateInvoice and corrects the receipt nested in it. Its log lines use the receipt
        /// wording.
        /// </summary>
        public ErrorCode PrintInvoice(PrinterSettings printerSettings, Invoice invoice)
        {
            try
            {
                EventLogger.Log.WriteInformation("HTTP: PrintReceipt");
                printer = GetPrinterInstance(printerSettings);
                ErrorCode error = ValidateInvoice(invoice);
                if (error != null)
                    return error;

                ReceiptCorrector correctorForReceipt = new ReceiptCorrector(invoice.Receipt, printer.PrintRebates);
                ErrorCode correction = correctorForReceipt.Process();

                if (!correction.Success)
                {
                    return correction;
                }

                ErrorCode result = printer.PrintInvoice(invoice);
                EventLogger.Log.Debug("Print Receipt over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError("125 " + ex.FullMessage());
                return ErrorLogger.AndLog(new ErrorCode(125, ex.FullMessage()));
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
                GC.Collect();
            }
        }

        /// <summary>
        /// Returns null when the receipt can be printed, otherwise the first failing check in this
        /// order: items null (110), items empty (111), licence (200, not passed through
        /// ErrorLogger), then any item whose VAT has no symbol on the current printer (19). The
        /// printer field must already be set.
        /// </summary>
        private ErrorCode ValidateReceipt(Receipt receipt)
        {
            if (receipt.Items == null)
            {
                return ErrorLogger.AndLog(new ErrorCode (110, LocExtensions.TranslateKey("ParagonNieZawieraZadnychProduktow"), ""));
            }
            if (receipt.Items.Length < 1)
            {
                return ErrorLogger.AndLog(new ErrorCode(111, LocExtensions.TranslateKey("ParagonNieZawieraZadnychProduktow"), ""));
            }
            if (!Config.CheckLicence())
            {
                return new ErrorCode(200, LocExtensions.TranslateKey("BladPodczasSprawdzaniaLicencji"), "");
            }

            foreach (ReceiptItem item in receipt.Items)
            {
                // A null symbol means the printer's VAT table has no entry for this Vat and
                // VatFree pair; a single unmapped item rejects the whole receipt.
                if (printer.VatRates.GetSymbolByVat(item.Vat, item.VatFree, '\0') == null)
                {
                    return ErrorLogger.AndLog(new ErrorCode(19, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), ""));
                }
            }

            // The receipt's payment type is reset only after every check has passed, so a rejected
            // receipt is left unchanged.
            receipt.ResetPaymentType();

            return null;
        }

        /// <summary>
        /// Loads the factory defaults, then builds and initializes a new printer from the settings.
        /// The caller owns the returned instance and must close it.
        /// </summary>
        private FiscalPrinter GetPrinterInstance(PrinterSettings printerSettings)
        {
            FiscalPrintersFactory.Instance.LoadDefaultFile();
            FiscalPrinter printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(printerSettings);
            printer.InitializePrinter();
            return printer;
        }

        /// <summary>
        /// Prints with the printer already held, or with the one on the request's port when none is
        /// held; the batch loops in this class rely on that reuse. The item and licence checks run
        /// before any printer is touched. The printer is closed right after printing and again in
        /// finally; both closes are guarded, so the finally close runs whatever happened before it.
        /// </summary>
        public ErrorCode PrintReceipt(Receipt receipt)
        {
            try
            {
                EventLogger.Log.WriteInformation("HTTP: PrintReceipt");
                if (receipt.Items == null)
                {
                    return ErrorLogger.AndLog(new ErrorCode(110, LocExtensions.TranslateKey("ParagonNieZawieraZadnychProduktow"), ""));
                }
                if (receipt.Items.Length < 1)
                {
                    return ErrorLogger.AndLog(new ErrorCode(111, LocExtensions.TranslateKey("ParagonNieZawieraZadnychProduktow"), ""));
                }
                if (!Config.CheckLicence())
                {
                    return new ErrorCode(200, LocExtensions.TranslateKey("BladPodczasSprawdzaniaLicencji"), "");
                }

                // The default file is loaded before CurrentPrinter is read, so the port lookup
                // sees the loaded configuration.
                FiscalPrintersFactory.Instance.LoadDefaultFile();
                if (printer == null)
                {
                    printer = CurrentPrinter;
                    printer.InitializePrinter();
                }
                foreach (ReceiptItem item in receipt.Items)
                {
                    if (printer.VatRates.GetSymbolByVat(item.Vat, item.VatFree, '\0') == null)
                    {
                        return ErrorLogger.AndLog(new ErrorCode(19, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), ""));
                    }
                }
                // Same rules as ValidateReceipt, repeated inline because the printer is resolved
                // differently here.
                receipt.ResetPaymentType();
                ReceiptCorrector correctorForReceipt = new ReceiptCorrector(receipt, printer.PrintRebates);
                ErrorCode correction = correctorForReceipt.Process();

                if (!correction.Success)
                {
                    return correction;
                }

                ErrorCode result = printer.PrintReceipt(receipt);
                EventLogger.Log.Debug("Print Receipt over: " + result.ToString());
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
                return result;
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError("125 " + ex.FullMessage());
                return ErrorLogger.AndLog(new ErrorCode(125, ex.FullMessage()));
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Logs a cashier in when LogAction is 1 and out when it is 2; any other value gives 1848.
        /// It reuses printer or takes the one on the request's port. Unlike the print methods, it
        /// neither pauses nor closes the printer, and it does not catch exceptions.
        /// </summary>
        public ErrorCode LogCashier(string CashierName, string CashName, int LogAction)
        {
            FiscalPrintersFactory.Instance.LoadDefaultFile();
            if (printer == null)
            {
                printer = CurrentPrinter;
                printer.InitializePrinter(); 
            }
            if (LogAction == 1)
            {
                return printer.CashierLogin(CashierName, CashName);
            }
            else if (LogAction == 2)
            {
                return printer.CashierLogout(CashierName, CashName);
            }
            return ErrorLogger.AndLog(new ErrorCode(1848, LocExtensions.TranslateKey("NieidentyfikowanyBladPodczasWyLogowaniaKasjera"), ""));
        }

        /// <summary>
        /// Sets printer for a test print. The field is cleared first, so no earlier instance is
        /// reused. The port path uses a deep copy of the stored settings without adding any rate.
        /// The fallback adds VatRate(forcedVatRate, vatSymbol) to a deep copy, so the forced rate
        /// maps without changing the caller's settings; for example, a forced rate of 5 becomes a
        /// rate the copy's table knows.
        /// </summary>
        private void GetFiscalPrinterForTestPrint(bool readFromPort, PrinterSettings printerSettings, char vatSymbol, int forcedVatRate, int port)
        {
            FiscalPrintersFactory.Instance.LoadDefaultFile();
            printer = null;
            if (readFromPort)
            {
                try
                {
                    PrinterSettings printerSettings1 = Config.PrintersSettings.FetchByPort(port);
                    if (printerSettings1 != null)
                    {
                        var printerSettings2 = printerSettings1.DeepCopy();
                        printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(printerSettings2);
                        printer.InitializePrinter();
                    }
                }
                catch (Exception)
                {

                }
            }

            if (printer == null)
            {
                if (printerSettings == null)
                    throw new Exception("Can't fetch printer. PrinterSettings is null in GetFiscalPrinterForTestPrint");
                var printerSettingsCopy = printerSettings.DeepCopy();
                printerSettingsCopy.VatRates.AddRate(new VatRate(forcedVatRate, vatSymbol.ToString(), false));
                printer = FiscalPrintersFactory.Instance.GetPrinterBySettings(printerSettingsCopy);
                printer.InitializePrinter();
            }
        }

        /// <summary>
        /// Checks the licence twice, 500 ms apart, before giving up with 200, then checks the
        /// cached LicenceStatus as well. It then resolves the printer, applies the options, builds
        /// the standard test receipt and prints it. A null receipt means TestPrints could not map
        /// the forced VAT rate, and TestPrints.LastError is returned. Exceptions become 125 with
        /// the full exception text.
        /// </summary>
        public ErrorCode PrintTestReceipt(bool readFromPort, PrinterSettings printerSettings, char vatSymbol, int forcedVatRate, Option option, int port = 0)
        {
            if (!Config.CheckLicence())
            {
                Thread.Sleep(500);
                if (!Config.CheckLicence())
                {
                    return ErrorLogger.AndLog(new ErrorCode(200, LocExtensions.TranslateKey("BladPodczasSprawdzaniaLicencji"), ""));
                }
            }
            try
            {
                EventLogger.Log.WriteInformation("HTTP: PrintTestReceipt");
                if (!Config.LicenceStatus)
                {
                    Config.CheckLicence();
                    if (!Config.LicenceStatus)
                    {
                        return ErrorLogger.AndLog(new ErrorCode(200, LocExtensions.TranslateKey("BladPodczasSprawdzaniaLicencji"), ""));
                    }
                }

                ErrorCode errors = null;
                GetFiscalPrinterForTestPrint(readFromPort, printerSettings, vatSymbol, forcedVatRate, port);
                // The options go to the printer before the receipt is built, because
                // StandardTestReceipt reads the same printer.
                printer.SetTestReceiptSettings(option);
                Receipt receipt = null;

                receipt = TestPrints.StandardTestReceipt(forcedVatRate, vatSymbol, printer, option);
                if (receipt == null)
                {
                    return TestPrints.LastError;
                }

                errors = printer.PrintReceipt(receipt);
                EventLogger.Log.Debug("Print Test Receipt over. " + errors.ToString());
                return errors;
            }
            catch (Exception ex)
            {
                return ErrorLogger.AndLog(new ErrorCode(125, ex.ToString()));
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Unlike PrintTestReceipt, this calls CheckLicence only when the cached LicenceStatus is
        /// false, and does not retry. Otherwise it mirrors that method, building and printing the
        /// standard test invoice.
        /// </summary>
        public ErrorCode PrintTestFiscalInvoice(bool readFromPort, PrinterSettings printerSettings, char vatSymbol, int forcedVatRate, Option option, int port = 0)
        {
            try
            {
                if (!Config.LicenceStatus)
                    if (!Config.CheckLicence())
                        return ErrorLogger.AndLog(new ErrorCode(200, LocExtensions.TranslateKey("BladPodczasSprawdzaniaLicencji"), ""));

                GetFiscalPrinterForTestPrint(readFromPort, printerSettings, vatSymbol, forcedVatRate, port);
                printer.SetTestReceiptSettings(option);
                Invoice invoice = TestPrints.StandardTestInvoice(forcedVatRate, vatSymbol, printer, option);

                if (invoice == null)
                {
                    return TestPrints.LastError;
                }

                ErrorCode result = printer.PrintInvoice(invoice);
                EventLogger.Log.Debug("Print Test Invoice over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError("125 " + ex.FullMessage());
                return ErrorLogger.AndLog(new ErrorCode(125, ex.FullMessage()));
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Parses the receipt JSON, looks the printer settings up by configured name, and prints
        /// through a new worker without a context. That worker builds its own printer from the
        /// settings, so the printer field of this instance is untouched.
        /// </summary>
        public ErrorCode PrintReceiptFromJson(string json, string name)
        {
            ErrorCode error = null;
            ErrorCode result = new ErrorCode(100, "Unknown Error but rather serious error", "");
            Receipt receipt = Receipt.FromJson(json, out error);
            if (!error.Success)
                return error;
            PrinterSettings printerSettings = Config.PrintersSettings.FetchByName(name);
            result = new HttpWorker(null).PrintReceipt(printerSettings, receipt);
            return result;
        }

        /// <summary>
        /// Invoice counterpart of PrintReceiptFromJson: it parses, looks the settings up by name,
        /// and prints through a new context-less worker.
        /// </summary>
        public ErrorCode PrintInvoiceFromJson(string json, string name)
        {
            ErrorCode error = null;
            ErrorCode result = new ErrorCode(100, "Unknown Error but rather serious error", "");
            Invoice invoice = Invoice.FromJson(json, out error);
            if (!error.Success)
                return error;
            PrinterSettings printerSettings = Config.PrintersSettings.FetchByName(name);
            result = new HttpWorker(null).PrintInvoice(printerSettings, invoice);
            return result;
        }

        public ErrorCode PrintDocumentFromJson(string json, string name)
        {
            ErrorCode error = null;
            ErrorCode result = new ErrorCode(100, "Unknown Error but rather serious error", "");
            // Settings are fetched before parsing, because every document's Printer address is
            // rewritten from them below.
            PrinterSettings printerSettings = Config.PrintersSettings.FetchByName(name);
            List<MakePrintDocument> makePrintDocument = MakePrintDocument.FromJson(json, out error);
            if (!error.Success)
                return error;
            makePrintDocument.ForEach(document => document.Printer = "https://127.0.0.1:" + printerSettings.HTTPServicePort.ToString());
            json = JsonConvert.SerializeObject(makePrintDocument);
            // The rewritten list goes through the same document dispatcher as a PrintDocument
            // request. The merged result is collapsed into one ErrorCode.
            result = new HttpWorker(null).TakePrintingAction(json).GetFullErrorCode();
            return result;
        }

        /// <summary>
        /// Branches on _action, which GetParameters must have set. Request logging to a file
        /// happens first and only when the service is activated; any failure while logging is
        /// ignored. Parse failures are returned as they are, and unknown actions give 200.
        /// </summary>
        public IErrorCode TakePrintingAction()
        {
            if (Config.ServiceActivated)
            {
                if (Config.LogRequests || PreSettings.LogRequests)
                {
                    try
                    {
                        string path;
                        // The log path depends on which logging setting is on; when both are on,
                        // the PreSettings path wins.
                        if (PreSettings.LogRequests)
                        {
                            path = @"d:\app.settings.fenrorex\fiskalizator.json.txt";
                        }
                        else
                        {
                            path = @"c:\fiskalizator.log.txt";
                        }
                        // A timestamp header line is appended, followed by the raw _data payload.
                        File.AppendAllText(path, Environment.NewLine + "Request: " + DateTime.Now.ToString() + Environment.NewLine);
                        File.AppendAllText(path, _data);
                    }
                    catch { }
                }
            }

            ErrorCode error = null;
            switch (_action)
            {
                case "PrintInvoice":
                    string messageJson = string.Format("Printing receipt. Received Json: {0}", _data ?? "null");
                    EventLogger.Log.Debug(messageJson);
                    // The parsed invoice is kept in the Invoice field and printed with the printer
                    // already held or the one on the request's port.
                    Invoice = Common.Invoice.FromJson(_data, out error);
                    string json = string.Format("Printing receipt. Json parsed with the following result: {0}", error);
                    EventLogger.Log.Debug(json);
                    if (!error.Success)
                    {
                        return error;
                    }
                    string jsonResult = "Receipt data: " + Invoice.ToString();
                    EventLogger.Log.Debug("Printing receipt. " + jsonResult);
                    return PrintInvoice(Invoice);
                case "TestPrinterConnection":
                    // With dummy printers allowed, the connection test reports success without
                    // touching any device.
                    if (PreSettings.AllowDummyPrinters)
                    {
                        return ErrorCode.None;
                    }
                    return TestPrinterConnection();
                case "PrintReceipt":
                    string messageJson1 = string.Format("Printing receipt. Received Json: {0}", _data ?? "null");
                    EventLogger.Log.Debug(messageJson1);
                    // Parsing needs the printer's driver name, so the printer is resolved before
                    // the receipt JSON is read.
                    if (printer == null)
                    {
                        printer = CurrentPrinter;
                    }
                    Receipt = Common.Receipt.FromJson(_data, out error, printer.GetDriverName());
                    string json1 = string.Format("Printing receipt. Json parsed with the following result: {0}", error);
                    EventLogger.Log.Debug(json1);
                    if (!error.Success)
                    {
                        return error;
                    }

                    string json2 = "Receipt data: " + Receipt.ToString();
                    EventLogger.Log.Debug("Printing receipt. " + json2);
                    return PrintReceipt(Receipt);
                // Here _data is a VAT token for MapVatRate rather than JSON. The test uses fixed
                // options with every flag false and currency PLN, on the printer configured for
                // the request's port.
                case "PrintTestReceipt":
                    char vatSym;
                    int forcedVatRate;
                    if (!MapVatRate(_data, out vatSym, out forcedVatRate))
                        return new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(112, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), "")));
                    return PrintTestReceipt(true, null, vatSym, forcedVatRate, new Option(false, false, false, "PLN"), Port.Value);
                case "PrintTestFiscalInvoice":
                    char vatSym2;
                    int forcedVatRate2;
                    if (!MapVatRate(_data, out vatSym2, out forcedVatRate2))
                        return new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(112, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), "")));
                    return PrintTestFiscalInvoice(true, null, vatSym2, forcedVatRate2, new Option(false, false, false, "PLN"), Port.Value);
                case "makeSoapRequest":
                    string messageJson2 = string.Format("makeSoapRequest. Received Json: {0}", _data ?? "null");
                    EventLogger.Log.Debug(messageJson2);
                    MakeSoap = Common.MakeSoap.FromJson(_data, out error);
                    string json3 = string.Format("makeSoapRequest. Json parsed with the following result: {0}", error);
                    EventLogger.Log.Debug(json3);
                    // Only the PrintPDF SOAP method is handled. Any other method name gives code
                    // 200, and its message shows _action rather than the method name.
                    if (error != null && !error.Success)
                    {
                        return error;
                    }
                    switch (MakeSoap.SoapMethodName)
                    {
                        case "PrintPDF":
                            return PrintPDFFromJSON(MakeSoap);
                        default:
                            return ErrorLogger.AndLog(new ErrorCode(200, "Unknown Command: " + _action, ""));
                    }
                // The payload is a JSON list of documents, dispatched one by one by
                // TakePrintingAction(string).
                case "PrintDocument":
                    return TakePrintingAction(_data);
                case "PrintDocumentsFromItem":
                    return PrintDocumentsFromItem(_data);
                // Connection checks and stray OPTIONS actions succeed without doing anything.
                case "testConnection":
                case "OPTIONS":
                    return ErrorCode.None;
                default:
                    return ErrorLogger.AndLog(new ErrorCode(200, "Unknown Command: " + _action, ""));
            }
        }

        /// <summary>
        /// Deserializes the request parameters for the document service. An empty string or the
        /// JSON literal null yields null and code 105, while malformed JSON throws from the
        /// deserializer.
        /// </summary>
        public ErrorsCode PrintDocumentsFromItem(string data)
        {
            printerGetDocumentsParamsType @params = Newtonsoft.Json.JsonConvert.DeserializeObject<printerGetDocumentsParamsType>(data);
            if (@params == null)
            {
                var error = ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON", ""));
                return new ErrorsCode(error);
            }

            return PrintDocumentsFromItem(@params);
        }

        /// <summary>
        /// Fetches documents from the remote service and prints them. While the service answers
        /// with fault 1284, it waits one second and asks again, up to three more times. If the
        /// third retry still returns 1284, one last request is sent with skipNotGeneratedDocument
        /// set, for at most five calls. A null response at any point gives 100.
        /// </summary>
        public ErrorsCode PrintDocumentsFromItem(printerGetDocumentsParamsType @params)
        {
            printerGetDocumentsResponseType result = ApiPrinterGetDocuments.GetDocuments(@params);
            if (result == null)
            {
                return new ErrorsCode(false, 100, "Unknown Error but rather serious error", new List<ErrorCode>());
            }
            
            int counter = 1;
            int attempts = 4;

            // counter starts at 1, so the loop body runs for counter 2, 3 and 4. The skip request
            // below can only happen on the pass where counter reaches 4.
            while(counter < attempts && result.errors != null && result.errors.faultCode == 1284)
            {
                counter = counter + 1;
                Thread.Sleep(1000);
                result = ApiPrinterGetDocuments.GetDocuments(@params);
                if (result == null)
                {
                    return new ErrorsCode(false, 100, "Unknown Error but rather serious error", new List<ErrorCode>());
                }
                if (counter == attempts && result.errors != null && result.errors.faultCode == 1284)
                {
                    // The flags are written into the caller's parameter object, so they stay set
                    // after this call.
                    @params.skipNotGeneratedDocumentSpecified = true;
                    @params.skipNotGeneratedDocument = true;
                    result = ApiPrinterGetDocuments.GetDocuments(@params);
                    if (result == null)
                    {
                        return new ErrorsCode(false, 100, "Unknown Error but rather serious error", new List<ErrorCode>());
                    }
                }
            }

            // Any remaining nonzero fault, including 1284 if even the skip request returned it,
            // becomes the result with the service's own code and text.
            if (result.errors != null && result.errors.faultCode != 0)
            {
                return new ErrorsCode(false, result.errors.faultCode, result.errors.faultString, new List<ErrorCode>());
            }

            if (string.IsNullOrEmpty(result.documents))
            {
                return new ErrorsCode(false, 100, "Unknown Error but rather serious error", new List<ErrorCode>());
            }

            // The service returns the documents as a JSON string in the same list format that a
            // PrintDocument request carries.
            return TakePrintingAction(result.documents);
        }

        /// <summary>
        /// Parses a JSON list of print documents and handles each one by DocumentType, merging
        /// every outcome into one result. A failing element does not stop the ones after it, but a
        /// parse failure rejects the whole list before anything prints.
        /// </summary>
        public ErrorsCode TakePrintingAction(string data)
        {
            ErrorCode error = null;
            ErrorsCode result = new ErrorsCode(ErrorCode.None);
            string messageJson = string.Format("PrintDocument. Received Json: {0}", data ?? "null");
            EventLogger.Log.Debug(messageJson);
            var document = MakePrintDocument.FromJson(data, out error);
            string json = string.Format("PrintDocument. Json parsed with the following result: {0}", error);
            EventLogger.Log.Debug(json);
            if (error != null && !error.Success)
                return new ErrorsCode(ErrorLogger.AndLog(error));
            foreach (var element in document)
            {
                // An element that arrives already carrying a nonzero fault is recorded with that
                // fault's code and text and is not printed.
                if (element.Error != null && element.Error.faultCode != 0)
                {
                    result.Merge(new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(element.Error.faultCode, element.Error.faultString, ""))));
                    continue;
                }
                switch (element.DocumentType)
                {
                    case "Pdf":
                    case "PrintPDF":
                        result.Merge(PrintPDFFromJSON(element));
                        break;
                    case "PrintReceipt":
                    case "FiscalReceipt":
                        result.Merge(PrintFiscalReceiptFromJSON(element));
                        break;
                    case "PrintInvoice":
                    case "FiscalInvoice":
                        result.Merge(PrintInvoicesFromJSON(element));
                        break;
                    case "PrintTestReceipt":
                        result.Merge(PrintTestReceipt(element));
                        break;
                    case "PrintTestFiscalInvoice":
                        result.Merge(PrintTestFiscalInvoice(element));
                        break;
                    case "PrintTestDocument":
                        result.Merge(PrintTestDocument(element));
                        break;
                    case "PrintTestLabelDocument":
                        result.Merge(PrintTestLabelDocument(element));
                        break;
                    case "TestPrinterConnection":
                        // With dummy printers allowed, the connection test is skipped and adds
                        // nothing to the result.
                        if (!PreSettings.AllowDummyPrinters)
                            result.Merge(TestPrinterConnection(element));
                        break;
                    case "testConnection":
                        break;
                    default:
                        result.Merge(new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(200, "Unknown Command: " + element.DocumentType, ""))));
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// DocumentBody may be a JSON array of objects keyed by printer driver name. Each object's
        /// entry for this printer's driver is kept. For example, [{"A":x,"B":y}] with driver "B"
        /// becomes [y]. The body is replaced only when at least one entry matched; otherwise it is
        /// left as it was.
        /// </summary>
        private void GetDocumentBodyPerPrinterModel(FiscalPrinter printer, MakePrintDocument makePrintDocument)
        {
            string key = printer.GetDriverName();
            if (key != null)
            {
                List<JObject> obj = JsonConvert.DeserializeObject<List<JObject>>(makePrintDocument.DocumentBody);
                List<JToken> completeJson = new List<JToken>();
                foreach (JObject o in obj)
                {
                    if (o[key] != null)
                    {
                        completeJson.Add(o[key]);
                    }
                }
                if (completeJson.Any())
                    makePrintDocument.DocumentBody = JsonConvert.SerializeObject(completeJson);
            }
        }

        /// <summary>
        /// Fills the test-print arguments from a document: fixed options with every flag false and
        /// currency PLN, the port from its Printer address, and the VAT token from its body. The
        /// port is read first, so a malformed address throws before the VAT token is checked. A new
        /// empty ErrorsCode signals success.
        /// </summary>
        private ErrorsCode PreparePrinterOptionsForTestPrint(MakePrintDocument makePrintDocument, out char forcedVatSymbol, out int forcedVatRate, out Option option, out int port)
        {
            option = new Option(false, false, false, "PLN");
            port = GetPortFromUrl(makePrintDocument.Printer);
            if (!MapVatRate(makePrintDocument.DocumentBody, out forcedVatSymbol, out forcedVatRate))
                return new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(112, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), "")));
            return new ErrorsCode();
        }

        /// <summary>
        /// The test print resolves its printer from the port configuration only, because no
        /// fallback settings are passed. If no printer is configured there, the test print fails
        /// with code 125.
        /// </summary>
        private ErrorsCode PrintTestReceipt(MakePrintDocument makePrintDocument)
        {
            ErrorsCode error = PreparePrinterOptionsForTestPrint(makePrintDocument, out char forcedVatSymbol, out int forcedVatRate, out Option option, out int port);
            if (!error.Success)
                return error;
            return new ErrorsCode(PrintTestReceipt(true, null, forcedVatSymbol, forcedVatRate, option, port));
        }

        private ErrorsCode PrintTestFiscalInvoice(MakePrintDocument makePrintDocument)
        {
            ErrorsCode error = PreparePrinterOptionsForTestPrint(makePrintDocument, out char forcedVatSymbol, out int forcedVatRate, out Option option, out int port);
            if (!error.Success)
                return error;
            return new ErrorsCode(PrintTestFiscalInvoice(true, null, forcedVatSymbol, forcedVatRate, option, port));
        }

        /// <summary>
        /// Finds the document printer configured for the port in the document's address and runs
        /// the given print function with it. When none is configured, it returns 110 with an empty
        /// error list.
        /// </summary>
        private ErrorsCode PrintTest(MakePrintDocument makePrintDocument, Func<DocumentPrinterSettings, ErrorCode> printDocumentFunction)
        {
            ErrorsCode result;
            DocumentPrinterSettings printerSettings = null;
            int port = GetPortFromUrl(makePrintDocument.Printer);
            printerSettings = Config.DocumentPrintersSettings.FetchByPort(port);
            if(printerSettings != null)
                result = new ErrorsCode(printDocumentFunction(printerSettings));
            else
                result = new ErrorsCode(false, 110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), new List<ErrorCode>());
            return result;
        }

        /// <summary>
        /// Prints a PDF label embedded in the assembly resources, after encoding it to base64 as
        /// PrintPDF expects.
        /// </summary>
        public ErrorsCode PrintTestLabelDocument(MakePrintDocument makePrintDocument)
        {
            Func<DocumentPrinterSettings, ErrorCode>  f = settings =>
            {
                return PrinterServerHelper.PrintPDF(Convert.ToBase64String(Properties.Resources.test_label_print), settings);
            };
            return PrintTest(makePrintDocument, f);
        }

        /// <summary>
        /// Runs the order-documents test print on the document printer resolved by PrintTest.
        /// </summary>
        public ErrorsCode PrintTestDocument(MakePrintDocument makePrintDocument)
        {
            Func<DocumentPrinterSettings, ErrorCode> f = settings =>
            {
                OrderDocuments orderDocuments = new OrderDocuments(settings);
                return orderDocuments.TestPrint();
            };
            return PrintTest(makePrintDocument, f);
        }

        /// <summary>
        /// Accepts three token forms: a single letter forces that VAT symbol, an integer from 0 to
        /// 99 forces that rate, and "zw" gives rate 200, which TestPrints treats as VAT-free. Rate
        /// 100 means no rate is forced. Examples: "A" gives ('A',100), "23" gives ('\0',23), "zw"
        /// gives ('\0',200), and "100" or "AB" return false. data must not be null, because its
        /// Length is read first.
        /// </summary>
        private bool MapVatRate(string data, out char forcedVatSymbol, out int forcedVatRate)
        {
            int result = 0;
            forcedVatSymbol = '\0';
            forcedVatRate = 100;
            if (data.Length == 1 && char.IsLetter(data[0]))
            {
                forcedVatSymbol = data[0];
            }
            else if (int.TryParse(data, out result) && result >= 0 && result < 100)
            {
                forcedVatRate = result;
            }
            else
            {
                if (data == "zw")
                {
                    forcedVatRate = 200;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Prints every invoice in a document on the printer registered for the document's port.
        /// The body is deserialized twice, once as invoice wrappers and once as receipts, and the
        /// two lists are paired by index, so invoice i gets receipt i. A receipt list that is
        /// shorter or null throws, and that becomes code 131. Failures of single invoices are
        /// collected and do not stop the loop.
        /// </summary>
        private ErrorsCode PrintInvoicesFromJSON(MakePrintDocument makePrintDocument)
        {
            ErrorCode error = new ErrorCode(100, "Unknown Error but rather serious error", "");
            try
            {
                string messageJson = string.Format("Printing receipt. Received Json: {0}", _data ?? "null");
                EventLogger.Log.Debug(messageJson);
                printer = FiscalPrintersFactory.Instance.GetByPort(GetPortFromUrl(makePrintDocument.Printer));
                if (printer != null)
                {
                    ErrorsCode result = new ErrorsCode();
                    // The body is narrowed to this printer's driver entries before either
                    // deserialization, so both lists come from the same entries.
                    GetDocumentBodyPerPrinterModel(printer, makePrintDocument);
                    var invoceItems = JsonConvert.DeserializeObject<List<Invoice.StringWrapper>>(makePrintDocument.DocumentBody, new JsonDecimalConverter());
                    var receiptItems = JsonConvert.DeserializeObject<List<Receipt>>(makePrintDocument.DocumentBody, new JsonDecimalConverter());
                    if (invoceItems == null)
                        return new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON", "")));
                    List<Invoice> invoices = new List<Invoice>();
                    for (int i = 0; i < invoceItems.Count; i++)
                    {
                        var invoice = invoceItems[i].GetItem();
                        invoice.Receipt = receiptItems[i];
                        invoices.Add(invoice);
                    }
                    foreach (var element in invoices)
                    {
                        if (element == null)
                            continue;
                        string jsonResult = "Invoice data: " + element.ToString();
                        EventLogger.Log.Debug("Printing invoice. " + jsonResult);
                        // Each print closes the printer, so the next one gets it anew.
                        if (printer.DriverDisposed)
                            printer = FiscalPrintersFactory.Instance.GetByPort(GetPortFromUrl(makePrintDocument.Printer));
                        var invoice = PrintInvoice(element);
                        if (!invoice.Success)
                            result.Errors.Add(invoice);
                    }
                    // Collected failures are returned as they are; otherwise a plain success
                    // replaces the working result.
                    if (!result.Success || result.IsErrors())
                    {
                        return result;
                    }
                    return new ErrorsCode(ErrorCode.None);
                }

                // Reached only when no printer is registered for the port.
                error = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError(ex.FullMessage());
                error = new ErrorCode(131, ex.FullMessage(), "");
            }
            return new ErrorsCode(error);
        }

        /// <summary>
        /// Invoice counterpart of PrintReceipt(Receipt). It keeps any held printer or takes the one
        /// on the request's port, then validates, corrects and prints, and closes the printer both
        /// after printing and in finally. Exceptions become code 125.
        /// </summary>
        private ErrorCode PrintInvoice(Invoice invoice)
        {
            try
            {
                FiscalPrintersFactory.Instance.LoadDefaultFile();
                EventLogger.Log.WriteInformation("HTTP: PrintReceipt");
                if (printer == null)
                {
                    printer = CurrentPrinter;
                    printer.InitializePrinter();
                }
                ErrorCode error = ValidateInvoice(invoice);
                if (error != null)
                    return error;

                ReceiptCorrector correctorForReceipt = new ReceiptCorrector(invoice.Receipt, printer.PrintRebates);
                ErrorCode correction = correctorForReceipt.Process();

                if (!correction.Success)
                {
                    return correction;
                }
                ErrorCode result = printer.PrintInvoice(invoice);
                EventLogger.Log.Debug("Print Receipt over: " + result.ToString());
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
                return result;
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError("125 " + ex.FullMessage());
                return ErrorLogger.AndLog(new ErrorCode(125, ex.FullMessage()));
            }
            finally
            {
                Thread.Sleep(1000);
                try
                {
                    printer.ClosePrinter();
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Same checks and order as ValidateReceipt, applied to the receipt nested in the invoice,
        /// with invoice-specific messages. invoice.Receipt must not be null, and null is returned
        /// when printing can go ahead.
        /// </summary>
        private ErrorCode ValidateInvoice(Invoice invoice)
        {
            if (invoice.Receipt.Items == null)
            {
                return ErrorLogger.AndLog(new ErrorCode(110, LocExtensions.TranslateKey("FakturaNieZawieraZadnychProduktow"), ""));
            }
            if (invoice.Receipt.Items.Length < 1)
            {
                return ErrorLogger.AndLog(new ErrorCode(111, LocExtensions.TranslateKey("FakturaNieZawieraZadnychProduktow"), ""));
            }
            if (!Config.CheckLicence())
            {
                return new ErrorCode(200, LocExtensions.TranslateKey("BladPodczasSprawdzaniaLicencji"), "");
            }

            foreach (ReceiptItem item in invoice.Receipt.Items)
            {
                if (printer.VatRates.GetSymbolByVat(item.Vat, item.VatFree, '\0') == null)
                {
                    return ErrorLogger.AndLog(new ErrorCode(19, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), ""));
                }
            }

            invoice.Receipt.ResetPaymentType();

            return null;
        }

        /// <summary>
        /// Runs the action chosen by GetParameters, replies, and tells RequestsDispatcher this
        /// request is finished, passing 1 after a normal reply and 2 otherwise. On a thread
        /// interrupt no reply is sent. Any other exception is answered with code 131.
        /// </summary>
        public void ProcessRequest()
        {
            try
            {
                #region JSON
                IErrorCode result = null;
                EventLogger.Log.Debug("Taking printing action");
                result = TakePrintingAction();
                EventLogger.Log.Debug("Printing action perrformed returning to browswer");
                ReturnToBrowser(result);
                RequestsDispatcher.StopProcessing(1);
                #endregion
            }
            catch (ThreadInterruptedException)
            {
                RequestsDispatcher.StopProcessing(2);
            }
            catch (Exception ex)
            {
                // The client still gets an answer; a failure to send it is not rethrown.
                try { ReturnToBrowser(new ErrorCode(131, ex.FullMessage(), "")); } catch { }
                RequestsDispatcher.StopProcessing(2);
            }
        }

        /// <summary>
        /// Builds the fixed test receipt and test invoice. LastError is a single static slot shared
        /// by all workers; it is set just before a builder returns null, and callers read it right
        /// after.
        /// </summary>
        public static class TestPrints
        {
            public static ErrorCode LastError = new ErrorCode(2001, LocExtensions.TranslateKey("NiezidentyfikowanyBlad"), "");

            public static Receipt StandardTestReceipt(int ForcedVatRate, char VatSymbol, FiscalPrinter printer, Option option)
            {

                bool isVatFree = false;
                Receipt receipt = new Receipt();

                ReceiptItem item = new ReceiptItem();
                // With no options, a single item with a random numeric suffix in its name and a
                // price of 0.01 is used instead.
                if (option != null)
                {
                    item.Name = option.ProductId ? "Produkt testowy (123456)" : "Produkt testowy"; //productidtest
                    item.PanelId = option.ProductId ? "123456" : string.Empty; //productidtest
                    // The charged price is 0.02 in both cases. A rebate only raises the
                    // pre-discount price to 0.04.
                    item.PriceGross = 0.02m;
                    if (option.Rabate)
                    {
                        item.PriceGrossBeforeDiscount = 0.04m;
                        item.RebateApplied = true;
                    }
                    else
                    {
                        item.PriceGrossBeforeDiscount = 0.02m;
                    }
                    // With a rebate, 0.04 minus 0.02 gives 0.02; without one, 0.02 minus 0.02
                    // gives 0.
                    item.RebateAmount = item.PriceGrossBeforeDiscount - item.PriceGross;
                    item.QuantityUnit = "szt.";
                    item.Quantity = 1;
                    item.Vat = 23;
                }
                else
                {
                    item = (new ReceiptItemBox("Produkt testowy " + new Random().Next(100000), 0.01m, 23, false, 1, false).GetReceiptItem());
                }

                List<ReceiptItem> items = new List<ReceiptItem>();
                items.Add(item);

                // 100 keeps the default 23% rate. Any other rate must exist in the printer's VAT
                // table before it replaces the item's rate, and 200 also marks the item VAT-free.
                if (ForcedVatRate != 100)
                {
                    if (ForcedVatRate == 200)
                    {
                        isVatFree = true;
                    }
                    if (string.IsNullOrEmpty(printer.VatRates.GetSymbolByVat(ForcedVatRate, isVatFree, '\0')))
                    {
                        LastError = ErrorLogger.AndLog(new ErrorCode(19, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), ""));
                        return null;
                    }
                    items[0].Vat = ForcedVatRate;
                    items[0].VatFree = isVatFree;
                }

                // A forced symbol is set on the printer, not on the receipt, so it applies to
                // whatever that printer prints next.
                if (VatSymbol != '\0')
                    printer.ForceVatSymbol(VatSymbol);
                if (option != null)
                {
                    if (option.Nip)
                        receipt.purchaserNip = "1234567890";
                    // EUR also sets an exchange rate of "2". Every other currency, such as "USD",
                    // falls back to PLN.
                    if (option.Currency == "EUR")
                    {
                        receipt.Currency = "EUR";
                        receipt.ExchangeRate = "2";
                        receipt.OrderCurrency = "EUR";
                        receipt.PrinterCurrency = "EUR";
                    }
                    else
                    {
                        receipt.Currency = "PLN";
                        receipt.OrderCurrency = "PLN";
                        receipt.PrinterCurrency = "PLN";
                    }
                }
                else
                {
                    receipt.Currency = "PLN";
                    receipt.OrderCurrency = "PLN";
                    receipt.PrinterCurrency = "PLN";
                }

                receipt.Items = items.ToArray();
                // One item of quantity 1, so the total is that item's gross price, and it is paid
                // exactly in cash.
                receipt.TotalGrossPrice = items[0].PriceGross;
                receipt.TotalPaid = receipt.TotalGrossPrice;
                receipt.CashierName = "sysnum0";
                receipt.SystemNumber = "sysnum0";
                receipt.PaymentType = PaymentType.Cash;
                return receipt;
            }

            /// <summary>
            /// Builds a one-item test invoice for 0.02 with fixed buyer data, then applies the
            /// rebate, the forced VAT rate and symbol, and the currency in the same way as
            /// StandardTestReceipt. option is read in the initializer, so it must be non-null; both
            /// callers in this class pass one.
            /// </summary>
            public static Invoice StandardTestInvoice(int ForcedVatRate, char VatSymbol, FiscalPrinter printer, Option option)
            {
                Invoice invoice;
                bool isVatFree = false;

                invoice = new Invoice
                {
                    CompanyName = "Testowa Firma",
                    NIP = "1234567890",
                    InvoiceNr = "20309876/09/13",
                    Comment = "Komentarz",
                    CopyCount = 0,
                    PaymentDate = "2019-03-22",
                    SaleDate = "2019-03-20",
                    Receipt = new Receipt
                    {
                        PaymentForm = "Przelew",
                        Currency = "PLN",
                        SystemNumber = "20309876",
                        PaymentType = PaymentType.Cash,
                        PrinterCurrency = "PLN",
                        TotalGrossPrice = 0.02m,
                        TotalPaid = 0.02m,
                        Items = new ReceiptItem[]
                        {
                            new ReceiptItem
                            {
                                Name =  option.ProductId ? "Produkt testowy (123456)" : "Produkt testowy", //productidtest
                                PanelId =  option.ProductId ? "123456" : string.Empty, //productidtest
                                PriceGrossBeforeDiscount = 0.02m,
                                PriceGross = 0.02m,
                                Quantity = 1,
                                QuantityUnit = "szt",
                                Vat = 23,
                            }
                        },
                    },
                };

                // The charged price stays 0.02 and only the pre-discount price rises, mirroring
                // the receipt builder.
                if (option.Rabate)
                {
                    invoice.Receipt.Items[0].PriceGrossBeforeDiscount = 0.04m;
                    invoice.Receipt.Items[0].RebateApplied = true;
                }

                if (ForcedVatRate != 100)
                {
                    if (ForcedVatRate == 200)
                    {
                        isVatFree = true;
                    }
                    if (string.IsNullOrEmpty(printer.VatRates.GetSymbolByVat(ForcedVatRate, isVatFree, '\0')))
                    {
                        LastError = ErrorLogger.AndLog(new ErrorCode(19, LocExtensions.TranslateKey("BladPodczasMapowaniaStawekVAT"), ""));
                        return null;
                    }
                    invoice.Receipt.Items[0].Vat = ForcedVatRate;
                    invoice.Receipt.Items[0].VatFree = isVatFree;

                }


                if (VatSymbol != '\0')
                    printer.ForceVatSymbol(VatSymbol);
                if (option != null)
                {
                    if (option.Currency == "EUR")
                    {
                        invoice.Receipt.Currency = "EUR";
                        invoice.Receipt.ExchangeRate = "2";
                        invoice.Receipt.OrderCurrency = "EUR";
                        invoice.Receipt.PrinterCurrency = "EUR";
                    }
                    else
                    {
                        invoice.Receipt.Currency = "PLN";
                        invoice.Receipt.OrderCurrency = "PLN";
                        invoice.Receipt.PrinterCurrency = "PLN";
                    }
                }
                else
                {
                    invoice.Receipt.Currency = "PLN";
                    invoice.Receipt.OrderCurrency = "PLN";
                    invoice.Receipt.PrinterCurrency = "PLN";
                }
                return invoice;
            }
           
        }

        /// <summary>
        /// Prints the base64 PDFs on the document printer with the given number of copies. An
        /// exception becomes code -1 on the result instead of being thrown. It pauses one second
        /// before returning in every case.
        /// </summary>
        public static ErrorsCode PrintPDF(List<string> pdfsBase64, DocumentPrinterSettings printerSettings, int numberOfCopies)
        {
            ErrorsCode result = new ErrorsCode();
            try
            {
                EventLogger.Log.Debug("Print PDF");
                EventLogger.Log.WriteInformation("HTTP: Print PDF");
                result = PrinterServerHelper.PrintPDFs(pdfsBase64, printerSettings, numberOfCopies);
                EventLogger.Log.Debug("Print PDF over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                result.Code = -1;
                result.ErrorMessage = ex.FullMessage();
                result.Success = false;
                return result;
            }
            finally
            {
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// DocumentBody must be a JSON array of base64 PDF strings. They are printed once each on
        /// the document printer configured for the document's port. A missing configuration gives
        /// 110 and an exception gives 131.
        /// </summary>
        public ErrorsCode PrintPDFFromJSON(MakePrintDocument makePrintDocument)
        {
            ErrorCode error = new ErrorCode(100, "Unknown Error but rather serious error", "");
            try
            {
                DocumentPrinterSettings printerSettings = Config.DocumentPrintersSettings.FetchByPort(GetPortFromUrl(makePrintDocument.Printer));
                if (printerSettings != null)
                {
                    List<string> pdfsBase64 = JsonConvert.DeserializeObject<List<string>>(makePrintDocument.DocumentBody);
                    var result = PrintPDF(pdfsBase64, printerSettings, 1);
                    return result;
                }
                error = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError(ex.FullMessage());
                error = new ErrorCode(131, ex.FullMessage(), "");
            }
            return new ErrorsCode(error);
        }

        /// <summary>
        /// Prints every receipt in a document on the printer registered for its port, after
        /// narrowing the body to this printer's driver entries. Each receipt goes through
        /// PrintReceipt(Receipt), which reuses the printer set here, so a disposed driver is
        /// replaced before the next receipt. Single failures are collected and the loop goes on.
        /// </summary>
        public ErrorsCode PrintFiscalReceiptFromJSON(MakePrintDocument makePrintDocument)
        {
            ErrorCode error = new ErrorCode(100, "Unknown Error but rather serious error", "");
            try
            {
                string messageJson = string.Format("Printing receipt. Received Json: {0}", _data ?? "null");
                EventLogger.Log.Debug(messageJson);
                printer = FiscalPrintersFactory.Instance.GetByPort(GetPortFromUrl(makePrintDocument.Printer));
                if (printer != null)
                {
                    ErrorsCode result = new ErrorsCode();
                    GetDocumentBodyPerPrinterModel(printer, makePrintDocument);
                    var receiptItems = JsonConvert.DeserializeObject<List<Receipt>>(makePrintDocument.DocumentBody, new JsonDecimalConverter());
                    if (receiptItems == null)
                        return new ErrorsCode(ErrorLogger.AndLog(new ErrorCode(105, "Error while decoding JSON", "")));
                    foreach (var element in receiptItems)
                    {
                        if (element == null)
                            continue;
                        string jsonResult = "Receipt data: " + element.ToString();
                        EventLogger.Log.Debug("Printing receipt. " + jsonResult);
                        // Each print closes the printer, so the next one gets it anew.
                        if (printer.DriverDisposed)
                            printer = FiscalPrintersFactory.Instance.GetByPort(GetPortFromUrl(makePrintDocument.Printer));
                        ErrorCode receipt = PrintReceipt(element);
                        if (!receipt.Success)
                            result.Errors.Add(receipt);
                    }
                    if (!result.Success || result.IsErrors())
                    {
                        return result;
                    }
                    return new ErrorsCode(ErrorCode.None);
                }

                error = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError(ex.FullMessage());
                error = new ErrorCode(131, ex.FullMessage(), "");
            }
            return new ErrorsCode(error);
        }

        /// <summary>
        /// Prints the PDFs of a SOAP-style request after checking the key again. Errors are
        /// flattened into one message with one "code - message;" line each, so errors 5 and 7 give
        /// two lines under code -1. A missing configuration gives 110 and an exception gives 131.
        /// </summary>
        public ErrorCode PrintPDFFromJSON(MakeSoap makeSoap)
        {
            ErrorCode error = new ErrorCode(100, "Unknown Error but rather serious error", "");
            try
            {
                if (!Config.IsKeyValid(UniqueKey))
                {
                    return new ErrorCode(103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), "");
                }
                DocumentPrinterSettings printerSettings = Config.DocumentPrintersSettings.FetchByPort(GetPortFromUrl(makeSoap.PrinterAddress));
                if (printerSettings != null)
                {
                    ErrorsCode result = PrintPDF(makeSoap.SoapMethodParameters.pdfsBase64, printerSettings, 1);
                    if (!result.Success || result.IsErrors())
                    {
                        StringBuilder errorMessage = new StringBuilder();
                        foreach (ErrorCode item in result.Errors)
                        {
                            errorMessage.Append(item.Code + " - " + item.ErrorMessage + ";" + Environment.NewLine);
                        }
                        error = new ErrorCode(-1, errorMessage.ToString(), "");
                    }
                    else
                    {
                        return ErrorCode.None;
                    }
                }
                else
                {
                    error = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError(ex.FullMessage());
                error = new ErrorCode(131, ex.FullMessage(), "");
            }
            return error;
        }

        public int GetPortFromUrl(string url)
        {
            int port;
            if (Int32.TryParse(url, out port))
                return port;
            Uri uri = new Uri(url);
            return uri.Port;
        }

        /// <summary>
        /// Prints a single test PDF through the given reader program on the named printer. Like
        /// PrintPDF, it turns an exception into code -1 and pauses one second before returning.
        /// </summary>
        public ErrorsCode PrintTestPDF(string pdfBase64, ReaderType readerType, string readerPath, string printer)
        {
            ErrorsCode result = new ErrorsCode();
            try
            {
                EventLogger.Log.Debug("Print PDF");
                EventLogger.Log.WriteInformation("HTTP: Print PDF");
                result = PrinterServerHelper.PrintTestPDF(pdfBase64, readerType, readerPath, printer);
                EventLogger.Log.Debug("Print PDF over: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                result.Code = -1;
                result.ErrorMessage = ex.FullMessage();
                result.Success = false;
                return result;
            }
            finally
            {
                Thread.Sleep(1000);
            }
        }
    }
}
