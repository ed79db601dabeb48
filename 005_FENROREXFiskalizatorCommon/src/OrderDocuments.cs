/*
 * Downloads the documents of one order, prints each of them, then folds the outcomes into one
 * ErrorCode. Print must run its steps in order. The API call fills _results, PrintDocuments
 * overwrites each successful result's ErrorCode with its print outcome, and ProcessErrorCode reads
 * those codes to build the final message. Fiscal receipts arrive as JSON and go to the fiscal
 * printer, while all other documents are Base64 PDFs sent to the print server. TestPrint bypasses
 * the order and prints a bundled PDF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROREX.Fiskalizator.Common.Api;
using FENROREX.Fiskalizator.Common.PrinterServer;
using AACE;
using FENROREX.Fiskalizator.Common.Service;

namespace FENROREX.Fiskalizator.Common
{
    /// <summary>
    /// Print order and display Error window
    /// </summary>
    public class OrderDocuments
    {
        private readonly DocumentPrinterSettings _documentPrinterSettings;
        private readonly Order _order;
        /// <summary>
        /// Filled only by Print; IsErrors and ProcessErrorCode rely on it being set first.
        /// </summary>
        private List<GetOrderDocumentsResult> _results;
        private ErrorCode _errorCode = new ErrorCode();

        public OrderDocuments(Order order, DocumentPrinterSettings documentPrinterSettings)
        {
            _order = order;
            _documentPrinterSettings = documentPrinterSettings;
        }

        /// <summary>
        /// Leaves _order null; TestPrint uses only the printer settings.
        /// </summary>
        public OrderDocuments(DocumentPrinterSettings documentPrinterSettings)
        {
            _documentPrinterSettings = documentPrinterSettings;
        }

        private bool IsErrors
        {
            get { return _results.Any(r => r.ErrorCode.Success == false); }
        }

        /// <summary>
        /// Download order documents and print
        /// </summary>
        /// <returns>error code or none</returns>
        public ErrorCode Print()
        {
            _results = ApiOrdersDocuments.GetDocuments(_order);
            PrintDocuments();
            ProcessErrorCode();
            return _errorCode;
        }

        /// <summary>
        /// Test print order documents
        /// </summary>
        /// <returns></returns>
        public ErrorCode TestPrint()
        {
            return PrinterServerHelper.PrintPDF(Convert.ToBase64String(Properties.Resources.tmp), _documentPrinterSettings);
        }

        void PrintDocuments()
        {            
            // The code 1 set here survives ProcessErrorCode, which returns early for a null or
            // empty list.
            if(_results == null || _results.Count == 0)
            {
                _errorCode = new ErrorCode(1, AACE.Localization.LocExtensions.TranslateKey("BrakDokumnetowDoWydrukowania"));
                return;
            }

            foreach (var r in _results)
            {
                // Results that already failed during download keep their error and are only
                // counted later.
                if (r.ErrorCode.Success)
                {
                    if (r.DocumentType == Order.DocumentType.FiscalReceipt)
                    {
                        //convert base64 encoded json to business receipt
                        ErrorCode error;
                        // For receipts, the PDFBase64 field carries the receipt JSON, which
                        // Receipt.FromJson decodes.
                        var receipt = Receipt.FromJson(r.PDFBase64, out error);
                        if (error.Success)
                        {
                            var printerSettings = Config.PrintersSettings.FetchByCOMPort(_documentPrinterSettings.FiscalPrinterPort);
                            // When no configured printer uses this COM port, a temporary settings
                            // object is built from the model, producer and port in the document
                            // printer settings.
                            if (printerSettings == null)
                            {
                                printerSettings = PrinterSettings.CreateNew();
                                printerSettings.FiscalPrinterModel = _documentPrinterSettings.FiscalPrinterModel;
                                printerSettings.FiscalPrinterProducer = _documentPrinterSettings.FiscalPrinterProducer;
                                printerSettings.FiscalPrinterPort = _documentPrinterSettings.FiscalPrinterPort;
                            }

                            //print receipt
                            r.ErrorCode = new Service.HttpWorker(null).PrintReceipt(printerSettings, receipt);
                        }
                        else
                        {
                            //error while decoding receipt
                            r.ErrorCode = error;
                        }
                    }
                    else
                    {
                        //print base64 encoded pdf
                        r.ErrorCode = PrinterServerHelper.PrintPDF(r.PDFBase64, _documentPrinterSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Get aggregated error code message
        /// </summary>
        void ProcessErrorCode()
        {
            // With no failures, _errorCode keeps its earlier value: either the constructor default
            // or the code 1 from an empty download.
            if (_results == null || IsErrors == false)
                return;

            //dont show error if all errors are forbiddenByAutomatic
            if (_results.Count(x => x.ErrorCode.Success == false) == _results.Count(x => x.ForbiddenByAutomatic))
                return;

            // Only counts are compared above, so two failed results and two ForbiddenByAutomatic
            // results, for example, suppress the message. Otherwise each failed, non-forbidden
            // result adds a "name: error" line followed by a blank line.
            var message = AACE.Localization.LocExtensions.TranslateKey("PodczasDrukowaniaDokumentowWystapilyNastepujaceBledy") + ":" + Environment.NewLine + Environment.NewLine;

            foreach (var r in _results)
            {
                if (r.ErrorCode.Success == false && r.ForbiddenByAutomatic == false)
                    message += GetDocumentName(r.DocumentType) + ": " + r.ErrorCode + Environment.NewLine + Environment.NewLine;
            }

            // The aggregated message is returned with code 0 rather than a failure code.
            _errorCode = new ErrorCode(0, message);
        }

        static string GetDocumentName(Order.DocumentType documentType)
        {
            switch (documentType)
            {
                case Order.DocumentType.VatInvoice:
                    return AACE.Localization.LocExtensions.TranslateKey("FakturaVat");
                case Order.DocumentType.SalesConfirmation:
                    return AACE.Localization.LocExtensions.TranslateKey("PotwierdzenieSprzedazy");
                case Order.DocumentType.FiscalReceipt:
                    return AACE.Localization.LocExtensions.TranslateKey("ParagonFiskalny");
                case Order.DocumentType.Courier:
                    return AACE.Localization.LocExtensions.TranslateKey("EtykietaKuriera");
            }

            // Any value outside the four declared document types is named "n.a".
            return "n.a";
        }
    }
}
