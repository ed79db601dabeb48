/*
 * WCF service contract covering connection checks, fiscal receipts and invoices, test prints,
 * drawer opening, PDF and XPS printing, order and courier documents, and printer settings. Every
 * operation uses RPC-style XmlSerializer formatting. All operations except PrintDocumentsFromItem
 * take UniqueKey first. All except CheckFiskalizatorConnection and PrintDocumentsFromItem end with
 * idPrinter defaulting to 0. That default is a C# call-site value, so it applies only to callers
 * compiling against this interface.
 */
using FENROREX.Fiskalizator.Common.PrinterGetDocumentsService;
using FENROREX.Fiskalizator.Common.Service;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common
{
    [ServiceContract]
    public interface IFiskalizatorService
    {
        /// <summary>
        /// The only operation returning a plain bool, and it takes no printer id.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        bool CheckFiskalizatorConnection(string UniqueKey);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode CheckPrinterConnection(string UniqueKey, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintReceipt(string UniqueKey, Receipt receipt, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintInvoice(string UniqueKey, Invoice invoice, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintTestReceipt(string UniqueKey, string vat, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintTestFiscalInvoice(string UniqueKey, string vat, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode OpenDrawer(string UniqueKey, int idPrinter = 0);

        /// <summary>
        /// The batch PDF operations take a list of base64 strings and return ErrorsCode rather than
        /// a single ErrorCode.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorsCode PrintPDF(string UniqueKey, List<String> pdfsBase64, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorsCode PrintPDFForMultipleCopies(string UniqueKey, List<String> pdfsBase64, int numberOfCopies, int idPrinter = 0);

        /// <summary>
        /// Unlike the PDF operations, XPS printing takes a single document together with a name and
        /// a copy count.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintXPS(string UniqueKey, String xps, String name, int numberOfCopies, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintOrderDocument(string UniqueKey, Order order, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintCourierDocument(string UniqueKey, Order order, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintTestDocument(string UniqueKey, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintTestLabelDocument(string UniqueKey, int idPrinter = 0);

        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        DocumentSize GetPrinterSettings(string UniqueKey, int idPrinter = 0);

        /// <summary>
        /// The only operation without UniqueKey or idPrinter, so all of its input comes in the
        /// params object.
        /// </summary>
        [OperationContract]
        [XmlSerializerFormat(Style = OperationFormatStyle.Rpc)]
        ErrorCode PrintDocumentsFromItem(printerGetDocumentsParamsType @params);
    }
}
