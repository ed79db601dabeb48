/*
 * Maps an order document type to its group in a createdDocumentsListType: invoices,
 * sales_confirmation or fiscal_receipts. A null list or any other type yields null, which
 * GetDocuments treats as an absent document.
 */
using FENROREX.Fiskalizator.Common.ApiOrdersDocumentsService;

namespace FENROREX.Fiskalizator.Common.Api.Extenstions
{
    public static class createdDocumentsListTypeExtension
    {
        #region Static methods

        public static createdDocumentsOfType GetDocumentType(this createdDocumentsListType documents, Order.DocumentType documentType) =>
            documentType switch
            {
                Order.DocumentType.VatInvoice => documents?.invoices,
                Order.DocumentType.SalesConfirmation => documents?.sales_confirmation,
                Order.DocumentType.FiscalReceipt => documents?.fiscal_receipts,
                _ => null
            };
        #endregion
    }
}
