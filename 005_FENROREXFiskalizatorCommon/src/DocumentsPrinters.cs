/*
 * Holds a batch of order documents and prints them on a configured document printer; each document
 * is either a base64 PDF or a failure code. Print resolves the printer settings and sends each
 * document that is still successful to the printer server. Each document's ErrorCode is
 * overwritten with its print result, then any failures are folded into one combined ErrorCode.
 * Because results change in place, IsError after Print reflects both fetch and print failures.
 */
using AACE;
using AACE.Localization;
using EventLogger;
using FENROREX.Fiskalizator.Common.PrinterServer;
using FENROREX.Fiskalizator.Common.Service;
using Order = FENROREX.Fiskalizator.Common.Order;
using System.Collections.Generic;
using System;
using System.Linq;
using static FENROREX.Fiskalizator.Common.Order;

namespace FENROREX.Fiskalizator.Common
{
    public class DocumentsPrinters
    {
        public string format;

        private readonly List<GetOrderDocumentsResult> documents;

        public DocumentsPrinters(string format, List<GetOrderDocumentsResult> documents)
        {
            this.format = format;
            this.documents = documents;
        }

        public bool IsAny()
        {
            return documents.Any();
        }

        public bool IsError()
        {
            return documents.Any(r => !r.ErrorCode.Success);
        }

        private void PrintDocuments(DocumentPrinterSettings printerSettings)
        {
            foreach (var result in documents)
            {
                // Documents that already failed carry no PDF, so they are skipped and keep their
                // original error, which still surfaces in ProcessErrorCode.
                if (result.ErrorCode.Success)
                {
                    result.ErrorCode = PrinterServerHelper.PrintPDF(result.PDFBase64, printerSettings);
                }
            }
        }

        public ErrorCode Print(int port, int idPrinter)
        {

            DocumentPrinterSettings printerSettings = null;
            // A non-zero idPrinter wins over port, and both are looked up with the same
            // FetchByPort call: Print(9100, 3) looks up 3, while Print(9100, 0) looks up 9100.
            if (idPrinter != 0) printerSettings = Config.DocumentPrintersSettings.FetchByPort(idPrinter);
            else printerSettings = Config.DocumentPrintersSettings.FetchByPort(port);

            if (printerSettings == null) {

                return new ErrorCode(110, "NieodnalezionoUstawienDrukarkiNaWskazanymAdresieAlboNasluchJestWylaczony".TranslateKey());
            }

            PrintDocuments(printerSettings);

            return ProcessErrorCode();
        }

        private ErrorCode ProcessErrorCode()
        {
            if (!IsError())
                return new ErrorCode();

            string errors = "PodczasDrukowaniaDokumentowWystapilyNastepujaceBledy".TranslateKey() + ":" + Environment.NewLine + Environment.NewLine;
            foreach (var result in documents)
            {
                if (!result.ErrorCode.Success)
                {
                    errors += ("EtykietaKuriera".TranslateKey()) + ": " + result.ErrorCode + Environment.NewLine + Environment.NewLine;
                }
            }

            // Failures come back with code 0 and the joined messages. Each failed entry is
            // labelled as a courier label whatever its DocumentType.
            return new ErrorCode(0, errors);
        }
    }
    public class GetOrderDocumentsResult
    {
        public ErrorCode ErrorCode { get; set; }
        public Order.DocumentType DocumentType { get; private set; }
        public string PDFBase64 { get; private set; }
        public enum Errors
        {
            AutomaticForbidden = 11
        }

        public bool ForbiddenByAutomatic => ErrorCode.Code == (int)Errors.AutomaticForbidden;

        public GetOrderDocumentsResult(ErrorCode errorCode, Order.DocumentType documentType)
        {
            ErrorCode = errorCode;
            DocumentType = documentType;
        }
        /// <summary>
        /// A PDF result starts with a default-constructed ErrorCode, the same value
        /// ProcessErrorCode returns for no errors, so PrintDocuments will send it.
        /// </summary>
        public GetOrderDocumentsResult(string pdfBase64, Order.DocumentType documentType)
        {
            ErrorCode = new ErrorCode();
            PDFBase64 = pdfBase64;
            DocumentType = documentType;
        }
    }
}
