/*
 * Returns the first data entry of a document group, taken from vat_invoice for VAT invoices and
 * from r for both sales confirmations and fiscal receipts. A null group, a null array or any other
 * type yields null.
 */
using FENROREX.Fiskalizator.Common.ApiOrdersDocumentsService;

namespace FENROREX.Fiskalizator.Common.Api.Extenstions
{
    public static class createdDocumentsOfTypeExtension
    {
        #region Static methods

        public static documentDataType GetDocumentFirstDataType(this createdDocumentsOfType document, Order.DocumentType documentType) =>
          documentType switch
          {
              Order.DocumentType.VatInvoice => document?.vat_invoice?[0],
              Order.DocumentType.SalesConfirmation or Order.DocumentType.FiscalReceipt => document?.r?[0],
              _ => null
          };

        #endregion
    }
}
