/*
 * Exposes the fiscal-printer and document-printer operations as a single-instance service: each
 * public call checks the caller's key, finds the target printer's settings and passes the work to
 * the printing helpers, then returns an error-code object. Nearly every operation runs its body on
 * a new STA thread and joins it straight away, so the call still blocks until printing ends. The
 * body is bracketed by RequestsDispatcher.StartProcessing and StopProcessing(1), which turns away
 * concurrent work with code 108. Printers are chosen either by the idPrinter argument, read as a
 * port number, or by the local port on which the request arrived.
 */
using AACE.Localization;
using FENROREX.Fiskalizator.Common.PrinterServer;
using FENROREX.Fiskalizator.Common.Service;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace FENROREX.Fiskalizator.Common
{
    /// <summary>
    /// One instance serves every call (InstanceContextMode.Single), so the class keeps no
    /// per-request fields; all per-call state lives in locals captured by the thread delegates.
    /// IncludeExceptionDetailInFaults sends unhandled exception details back to clients in faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true, ValidateMustUnderstand = true, UseSynchronizationContext = true)]
    public class FiskalizatorService : IFiskalizatorService
    {
        /// <summary>
        /// Compares the key with Config.ValidationKey by exact string equality instead of calling
        /// Config.IsKeyValid. It also skips RequestsDispatcher, so it answers even while another
        /// job is being processed.
        /// </summary>
        public bool CheckFiskalizatorConnection(string UniqueKey)
        {
            if (UniqueKey != Config.ValidationKey)
                return false;

            return true;
        }


        /// <summary>
        /// Tests the fiscal printer chosen by FindFiskalPrinter and returns HttpWorker's result.
        /// Errors are 108 busy, 103 bad key, 110 no printer, and 131 for any exception.
        /// </summary>
        public ErrorCode CheckPrinterConnection(string UniqueKey, int idPrinter = 0)
        {
            // Code 100 is returned only if no branch in the thread replaces it.
            ErrorCode cpE = new ErrorCode(100, "Unknown Error but rather serious error", "");
            // OperationContext.Current is bound to the calling thread, so it is captured here. The
            // worker thread then sees it through the closure and the scope below.
            var context = OperationContext.Current;

            // The delegate writes cpE through the closure. The value is read only after Join, so
            // the write is visible to the caller.
            Thread t = new Thread(delegate ()
            {
                // Makes the captured context current on the worker thread for the duration of the
                // body, so code that reads OperationContext.Current sees the original request.
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        // The busy check comes before the key check, so a busy service answers 108
                        // even to a caller with a wrong key.
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            cpE = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            cpE = new ErrorCode(103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), "");
                            return;
                        }

                        PrinterSettings printerSettings;
                        if (FindFiskalPrinter(idPrinter, context, out printerSettings))
                        {
                            // The first argument is false and the last is 0; this call passes no
                            // HttpWorker instance data (null constructor argument).
                            cpE = new HttpWorker(null).TestPrinterConnection(false, printerSettings, 0);
                        }
                        else
                        {
                            cpE = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the full exception message under the unexpected-error panel code
                        // before turning it into a 131 result.
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        cpE = new ErrorCode(131, ex);
                    }
                    finally
                    {
                        // The finally block runs on every exit from the try, including the early
                        // returns after a failed busy or key check. So StopProcessing(1) is called
                        // whichever branch ends the body.
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            // The thread is set to single-threaded apartment before Start, because apartment state
            // cannot be changed after a thread starts. Printing APIs used on these threads, such
            // as WPF's PrintDialog, need STA.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // Join blocks the service call until the worker ends, so the operation stays
            // synchronous for the client.
            t.Join();

            return cpE;
        }


        /// <summary>
        /// Prints a fiscal receipt on the printer chosen by FindFiskalPrinter. Busy and key checks
        /// are delegated to IsValidateRequest, which writes its error into cpE by reference.
        /// </summary>
        public ErrorCode PrintReceipt(string uniqueKey, Receipt receipt, int idPrinter = 0)
        {
            //korekta paragonu
            var corrector = new ReceiptCorrector(receipt, false);
            // The corrector runs on the calling thread, before any busy or key check, and works on
            // the receipt object that is later handed to HttpWorker.PrintReceipt. Its return value
            // is not read further here.
            var correctorResult = corrector.Process();

            ErrorCode cpE = new ErrorCode(100, "Unknown Error but rather serious error", "");
            var context = OperationContext.Current;

            // This body opens no OperationContextScope; the captured context reaches
            // FindFiskalPrinter only as an explicit argument.
            Thread t = new Thread(delegate ()
            {
                try
                {
                    // IsValidateRequest takes cpE by reference, so on failure it has already
                    // stored the 108 or 103 result that the early return leaves in place.
                    if (!IsValidateRequest(uniqueKey, ref cpE))
                        return;

                    PrinterSettings printerSettings;
                    if (FindFiskalPrinter(idPrinter, context, out printerSettings))
                    {
                        cpE = new HttpWorker(null).PrintReceipt(printerSettings, receipt);
                    }
                    else
                    {
                        cpE = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                    // Exceptions here map to code 130, not the 131 used by the connection-test and
                    // drawer operations.
                    cpE = new ErrorCode(130, ex);
                }
                finally
                {
                    RequestsDispatcher.StopProcessing(1);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return cpE;
        }

        /// <summary>
        /// Same flow as PrintReceipt, without the correction step: validate, resolve the fiscal
        /// printer, and hand the invoice to HttpWorker.PrintInvoice. Unexpected exceptions become
        /// code 130.
        /// </summary>
        public ErrorCode PrintInvoice(string uniqueKey, Invoice invoice, int idPrinter = 0)
        {
            ErrorCode cpE = new ErrorCode(100, "Unknown Error but rather serious error", "");
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                try
                {
                    if (!IsValidateRequest(uniqueKey, ref cpE))
                        return;

                    PrinterSettings printerSettings;
                    if (FindFiskalPrinter(idPrinter, context, out printerSettings))
                    {
                        cpE = new HttpWorker(null).PrintInvoice(printerSettings, invoice);
                    }
                    else
                    {
                        cpE = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                    cpE = new ErrorCode(130, ex);
                }
                finally
                {
                    RequestsDispatcher.StopProcessing(1);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return cpE;
        }

        /**
         * Metoda sprawdza podstawowe parametry połaczenia i zwraca true lub fals prawidłowego połączenia
         */
        private static bool IsValidateRequest(string uniqueKey, ref ErrorCode cpE)
        {
            if (!RequestsDispatcher.StartProcessing())
            {
                cpE = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                return false;
            }

            //validate authentication key
            if (!Config.IsKeyValid(uniqueKey))
            {
                cpE = new ErrorCode(103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), "");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Thin entry point that fixes the document type to a receipt and delegates to the private
        /// PrintTestDocument.
        /// </summary>
        public ErrorCode PrintTestReceipt(string uniqueKey, string vat, int idPrinter = 0)
        {
            return PrintTestDocument(uniqueKey, vat, idPrinter, PrinterDocumentTypes.Receipt);
        }

        /// <summary>
        /// Thin entry point that fixes the document type to a fiscal invoice and delegates to the
        /// private PrintTestDocument.
        /// </summary>
        public ErrorCode PrintTestFiscalInvoice(string uniqueKey, string vat, int idPrinter = 0)
        {
            return PrintTestDocument(uniqueKey, vat, idPrinter, PrinterDocumentTypes.InvoiceFiscal);
        }

        /// <summary>
        /// Prints a test receipt or fiscal invoice with a single VAT symbol character. The document
        /// type comes only from the two public wrappers above, so the default case of the switch is
        /// reached only if another type is passed.
        /// </summary>
        private ErrorCode PrintTestDocument(string uniqueKey, string vat, int idPrinter, PrinterDocumentTypes printerDocumentType)
        {
            ErrorCode cpE = new ErrorCode(100, "Unknown Error but rather serious error", "");
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                try
                {
                    if (!RequestsDispatcher.StartProcessing())
                    {
                        cpE = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                        return;
                    }

                    //validate authentication key
                    if (!Config.IsKeyValid(uniqueKey))
                    {
                        cpE = new ErrorCode(103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), "");
                        return;
                    }

                    //validate VAT
                    char cleanVat = '\0';
                    // The literal "select" means use the first configured VAT rate. For example,
                    // if VatRatesCollection[0].Symbol is "A", cleanVat becomes 'A'.
                    if (vat == "select")
                    {
                        // With no VAT mapping configured, the call ends with 405 before any
                        // printer is contacted.
                        if (Config.VatRatesCollection.Count == 0)
                        {
                            cpE = new ErrorCode(405, LocExtensions.TranslateKey("FiskalizatorNieMaSkonfigurowanegoMapowaniaStawekVAT"), "");
                            return;
                        }
                        // Only the first character of the symbol is used; an empty Symbol would
                        // throw inside the try and end as code 130.
                        cleanVat = Config.VatRatesCollection[0].Symbol[0];
                    }
                    else
                        cleanVat = vat[0];

                    PrinterSettings printerSettings;
                    if (FindFiskalPrinter(idPrinter, context, out printerSettings))
                    {
                        switch (printerDocumentType)
                        {
                            case PrinterDocumentTypes.Receipt:
                                // Passes the amount argument 100 and an Option built from three
                                // false flags and "PLN". The two branches differ only in which
                                // HttpWorker method is called.
                                cpE = new HttpWorker(null).PrintTestReceipt(false, printerSettings, cleanVat, 100, new Option(false, false, false, "PLN"), 0);
                                break;
                            case PrinterDocumentTypes.InvoiceFiscal:
                                cpE = new HttpWorker(null).PrintTestFiscalInvoice(false, printerSettings, cleanVat, 100, new Option(false, false, false, "PLN"), 0);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException("printerDocumentType");
                        }
                    }
                    else
                    {
                        cpE = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                    cpE = new ErrorCode(130, ex);
                }
                finally
                {
                    RequestsDispatcher.StopProcessing(1);
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return cpE;
        }

        /// <summary>
        /// Opens the cash drawer through the fiscal printer chosen by FindFiskalPrinter. It uses
        /// the same guard sequence and error codes as CheckPrinterConnection, including 131 for
        /// exceptions.
        /// </summary>
        public ErrorCode OpenDrawer(string UniqueKey, int idPrinter = 0)
        {
            ErrorCode cpE = new ErrorCode(100, "Unknown Error but rather serious error", "");
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            cpE = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            cpE = new ErrorCode(103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), "");
                            return;
                        }

                        PrinterSettings printerSettings;
                        if (FindFiskalPrinter(idPrinter, context, out printerSettings))
                        {
                            cpE = new HttpWorker(null).OpenDrawer(printerSettings);
                        }
                        else
                        {
                            cpE = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        cpE = new ErrorCode(131, ex);
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return cpE;
        }

        /**
         * Metoda szuka drukarki fiskalnej na podstawie podanego idPrinter lub na podstawie drukarki dokumentów nasłuchującej na porcie żądania
         */
        private bool FindFiskalPrinter(int idPrinter, OperationContext context, out PrinterSettings printerSettings)
        {
            printerSettings = null;

            if (idPrinter != 0)
            {
                printerSettings = Config.PrintersSettings.FetchByPort(idPrinter);

                if (printerSettings != null)
                    return true;
                else
                    return false;
            }

            // GetPort reads the channel of the captured context, so this path needs a valid
            // context even though it runs on the worker thread.
            DocumentPrinterSettings documentPrinterSettings = Config.DocumentPrintersSettings.FetchByPort(GetPort(context));
            if (documentPrinterSettings != null)
            {
                printerSettings = Config.PrintersSettings.FetchByCOMPort(documentPrinterSettings.FiscalPrinterPort);

                if (printerSettings != null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Prints the given base64 PDFs once each by calling DoPrintPDF with one copy.
        /// </summary>
        public ErrorsCode PrintPDF(string UniqueKey, List<string> pdfsBase64, int idPrinter = 0)
        {
            var result = DoPrintPDF(UniqueKey, pdfsBase64, 1, idPrinter);
            return result;
        }

        /// <summary>
        /// Same as PrintPDF, but forwards the caller's numberOfCopies unchanged to DoPrintPDF.
        /// </summary>
        public ErrorsCode PrintPDFForMultipleCopies(string UniqueKey, List<string> pdfsBase64, int numberOfCopies, int idPrinter = 0)
        {
            var result = DoPrintPDF(UniqueKey, pdfsBase64, numberOfCopies, idPrinter);
            return result;
        }

        /// <summary>
        /// Prints base64-encoded PDFs on a document printer and returns an ErrorsCode, which pairs
        /// a success flag and code with a list of per-item ErrorCode values. Every failure built
        /// here carries false and an empty list.
        /// </summary>
        public ErrorsCode DoPrintPDF(string UniqueKey, List<string> pdfsBase64, int numberOfCopies, int idPrinter = 0)
        {
            ErrorsCode cpE = new ErrorsCode(false, 100, "Unknown Error but rather serious error",  new List<ErrorCode>());
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            cpE = new ErrorsCode(false, 108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"),  new List<ErrorCode>());
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            cpE = new ErrorsCode(false, 103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), new List<ErrorCode>());
                            return;
                        }

                        DocumentPrinterSettings printerSettings = null;
                        // Document printers are matched by port: a nonzero idPrinter is used as
                        // the port, otherwise the port the request came in on. PrintXPS,
                        // PrintOrderDocument, PrintTest and GetPrinterSettings repeat this rule.
                        if (idPrinter != 0)
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(idPrinter);
                        else
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(GetPort(context));

                        if (printerSettings != null)
                        {
                            // PrintPDF is called on the HttpWorker type itself, not on an
                            // instance, and its ErrorsCode becomes the whole result.
                            cpE = HttpWorker.PrintPDF(pdfsBase64, printerSettings, numberOfCopies);
                        }
                        else
                        {
                            cpE = new ErrorsCode(false, 110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), new List<ErrorCode>());
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        // Unlike the ErrorCode-returning paths, the exception is flattened to its
                        // full message text, since ErrorsCode is built from a string here.
                        cpE = new ErrorsCode(false, 131, ex.FullMessage(), new List<ErrorCode>());
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return cpE;
        }

        /// <summary>
        /// Prints one XPS payload under the given name, with the requested number of copies, on the
        /// document printer matched by port. PrinterServerHelper.PrintXPS produces the result.
        /// </summary>
        public ErrorCode PrintXPS(string UniqueKey, string xps, string name, int numberOfCopies, int idPrinter = 0)
        {
            ErrorCode cpE = new ErrorCode(100, "Unknown Error but rather serious error", "");
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            cpE = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            cpE = new ErrorCode(103, LocExtensions.TranslateKey("PodanyKluczUwierzytelniajacyJestBlednySprawdxCzyWprowadzilesPoprawnyKluczUwierzytelniajacy"), "");
                            return;
                        }

                        DocumentPrinterSettings printerSettings = null;
                        if (idPrinter != 0)
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(idPrinter);
                        else
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(GetPort(context));

                        if (printerSettings != null)
                        {
                            cpE = PrinterServerHelper.PrintXPS(xps, name, numberOfCopies, printerSettings);
                        }
                        else
                        {
                            cpE = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        // The exception is reduced to its full message with an empty third
                        // argument, rather than passing the exception object as the fiscal paths
                        // do.
                        cpE = new ErrorCode(131, ex.FullMessage(), "");
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return cpE;
        }

        /// <summary>
        /// Returns the port of the endpoint address the request reached, taken from the channel's
        /// local address URI. This port is how printers are matched when no idPrinter is given.
        /// </summary>
        int GetPort(OperationContext context)
        {
            return context.Channel.LocalAddress.Uri.Port;
        }

        /// <summary>
        /// Prints the documents for an order on the document printer matched by port, using
        /// OrderDocuments.Print.
        /// </summary>
        public ErrorCode PrintOrderDocument(string UniqueKey, Order order, int idPrinter = 0)
        {
            // Starts as a default ErrorCode instead of the code-100 placeholder; each branch below
            // replaces it.
            var result = new ErrorCode();
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            result = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            // The key error here uses a different translation key from the fiscal
                            // operations, though the code 103 is the same.
                            result = new ErrorCode(103, LocExtensions.TranslateKey("NiepoprawnyKluczUwierzytelniajacy"), "");
                            return;
                        }

                        DocumentPrinterSettings printerSettings = null;
                        if (idPrinter != 0)
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(idPrinter);
                        else
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(GetPort(context));

                        if (printerSettings != null)
                        {
                            var od = new OrderDocuments(order, printerSettings);
                            result = od.Print();
                        }
                        else
                        {
                            result = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        result = new ErrorCode(131, ex.FullMessage(), "");
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return result;
        }

        /// <summary>
        /// Prints courier documents for an order. Unlike the other document paths, it does no
        /// settings lookup here: the request port and idPrinter are both handed to
        /// CourierDocuments, which chooses the printer itself, so code 110 is never produced in
        /// this method.
        /// </summary>
        public ErrorCode PrintCourierDocument(string UniqueKey, Order order, int idPrinter = 0)
        {
            var result = new ErrorCode();
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            result = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            result = new ErrorCode(103, LocExtensions.TranslateKey("NiepoprawnyKluczUwierzytelniajacy"), "");
                            return;
                        }

                        CourierDocuments cd = new CourierDocuments(order, GetPort(context), idPrinter);
                        result = cd.Print();
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        result = new ErrorCode(131, ex.FullMessage(), "");
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return result;
        }

        /// <summary>
        /// Prints a test label by encoding the embedded test_label_print resource bytes as base64
        /// and sending them through PrinterServerHelper.PrintPDF. Validation and printer lookup are
        /// left to PrintTest.
        /// </summary>
        public ErrorCode PrintTestLabelDocument(string UniqueKey, int idPrinter = 0)
        {
            Func<DocumentPrinterSettings, ErrorCode> actionToPrint = (settings) => 
            {
                return PrinterServerHelper.PrintPDF(Convert.ToBase64String(Properties.Resources.test_label_print), settings);
            };

            return PrintTest(UniqueKey, actionToPrint, idPrinter);
        }

        /// <summary>
        /// Test-prints through OrderDocuments.TestPrint on the resolved document printer, using the
        /// shared PrintTest wrapper.
        /// </summary>
        public ErrorCode PrintTestDocument(string UniqueKey, int idPrinter = 0)
        {
            Func<DocumentPrinterSettings, ErrorCode> actionToPrint = (settings) =>
            {
                OrderDocuments od = new OrderDocuments(settings);
                return od.TestPrint();
            };

            return PrintTest(UniqueKey, actionToPrint, idPrinter);
        }

        /// <summary>
        /// Shared wrapper for the test prints: busy check, key check, document-printer lookup by
        /// port, then the supplied delegate is invoked with the found settings. The delegate runs
        /// on the STA worker inside the operation scope, so exceptions it throws become code 131.
        /// </summary>
        private ErrorCode PrintTest(string UniqueKey, Func<DocumentPrinterSettings, ErrorCode> actionToPrint, int idPrinter = 0)
        {
            var result = new ErrorCode();
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            result = new ErrorCode(108, LocExtensions.TranslateKey("FiskalizatorNieMozeZrealizowacZadaniaPoniewazJestWTejChwiliZajety"), "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            result = new ErrorCode(103, LocExtensions.TranslateKey("NiepoprawnyKluczUwierzytelniajacy"), "");
                            return;
                        }

                        DocumentPrinterSettings printerSettings = null;
                        if (idPrinter != 0)
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(idPrinter);
                        else
                            printerSettings = Config.DocumentPrintersSettings.FetchByPort(GetPort(context));

                        if (printerSettings != null)
                        {
                            result = actionToPrint(printerSettings);
                        }
                        else
                        {
                            result = new ErrorCode(110, LocExtensions.TranslateKey("NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony"), "");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        result = new ErrorCode(131, ex.FullMessage(), "");
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return result;
        }

        /// <summary>
        /// Reports the printable width and height of the document printer matched by port. Errors
        /// go into result.Error rather than replacing the result, so a failed call returns a
        /// DocumentSize whose size is left as initialized.
        /// </summary>
        public DocumentSize GetPrinterSettings(string UniqueKey, int idPrinter = 0)
        {
            var result = new DocumentSize();
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            // The messages in this method are literal strings rather than
                            // TranslateKey lookups, so they are not localized.
                            result.Error = new ErrorCode(108, "Fiskalizator nie może zrealizowac żądania ponieważ jest w tewj chwili zajęty", "");
                            return;
                        }

                        if (!Config.IsKeyValid(UniqueKey))
                        {
                            result.Error = new ErrorCode(103, "Niepoprawny klucz uwierzytelniający", "");
                            return;
                        }

                        DocumentPrinterSettings ps = null;
                        if (idPrinter != 0)
                            ps = Config.DocumentPrintersSettings.FetchByPort(idPrinter);
                        else
                            ps = Config.DocumentPrintersSettings.FetchByPort(GetPort(context));

                        if (ps != null)
                        {
                            System.Printing.LocalPrintServer printServer = new System.Printing.LocalPrintServer();
                            System.Printing.PrintQueue printQueue = null;

                            try
                            {
                                // If the configured queue name cannot be opened, the local default
                                // queue is used instead. The reported size then describes the
                                // default printer, and no error is set.
                                printQueue = printServer.GetPrintQueue(ps.PrinterName);
                            }
                            catch
                            {
                                printQueue = System.Printing.LocalPrintServer.GetDefaultPrintQueue();
                            }

                            // PrintDialog is a WPF control, which is why this body needs the STA
                            // thread. The dialog is never shown; it is only used to read the
                            // printable area of the chosen queue.
                            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
                            pd.PrintQueue = printQueue;
                            pd.PageRangeSelection = System.Windows.Controls.PageRangeSelection.AllPages;

                            // PrintableAreaWidth and PrintableAreaHeight are WPF
                            // device-independent units of 1/96 inch, so an A4 page gives about 793
                            // by 1122 before margins.
                            result.Width = pd.PrintableAreaWidth;
                            result.Height = pd.PrintableAreaHeight;
                        }
                        else
                        {
                            result.Error = new ErrorCode(110, "Nieodnaleziono ustawień drukarki na wskazanym adresie, albo nasłuch jest wyłączony", "");
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        result.Error = new ErrorCode(131, ex.FullMessage(), "");
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return result;
        }

        /// <summary>
        /// Passes a document-printing request straight to HttpWorker.PrintDocumentsFromItem and
        /// flattens its result with GetFullErrorCode. The access key comes from
        /// params.printerAccessKey instead of a separate argument, and no printer is chosen here.
        /// </summary>
        public ErrorCode PrintDocumentsFromItem(PrinterGetDocumentsService.printerGetDocumentsParamsType @params)
        {
            var result = new ErrorCode();
            var context = OperationContext.Current;

            Thread t = new Thread(delegate ()
            {
                using (var scope = new OperationContextScope(context))
                {
                    try
                    {
                        if (!RequestsDispatcher.StartProcessing())
                        {
                            result = new ErrorCode(108, "Fiskalizator nie może zrealizowac żądania ponieważ jest w tewj chwili zajęty", "");
                            return;
                        }

                        if (!Config.IsKeyValid(@params.printerAccessKey))
                        {
                            result = new ErrorCode(103, "Niepoprawny klucz uwierzytelniający", "");
                            return;
                        }

                        result = new HttpWorker(null).PrintDocumentsFromItem(@params).GetFullErrorCode();
                    }
                    catch (Exception ex)
                    {
                        EventLogger.Log.WriteError(ex.FullMessage(), EventLogger.Log.PanelEventCodes.FSK_UNEXPECTED);
                        result = new ErrorCode(131, ex.FullMessage(), "");
                    }
                    finally
                    {
                        RequestsDispatcher.StopProcessing(1);
                    }
                }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            return result;
        }
    }
}
