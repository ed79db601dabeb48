/*
 * Requests printable documents for one order from the shop's orders-documents service and turns
 * the reply into one result per requested document type. GetDocuments calls CreateDocuments, which
 * builds an authenticated request with one parameter entry per type in order.DocumentsToPrint and
 * retries the call. GetDocuments then walks the reply type by type, using the extension helpers to
 * pick the matching document group and its first data entry. Each type ends with either its
 * content or an ErrorCode, and failures are also written to the event log. FromOrderDocumentType
 * and GetErrorForDocumentType map order types to API types and to localization keys.
 */
using System;
using System.Collections.Generic;

using AACE.Localization;

using FENROREX.Fiskalizator.Common.Service;
using FENROREX.Fiskalizator.Common.ApiOrdersDocumentsService;
using FENROREX.Fiskalizator.Common.Api.Extenstions;
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common.Api
{
    public class ApiOrdersDocuments
    {
        #region Static methods

        /// <summary>
        /// Returns null when no response arrived at all. Otherwise it returns a list with exactly
        /// one entry per type in order.DocumentsToPrint, in that order, so callers must handle both
        /// the null and error entries inside the list.
        /// </summary>
        public static List<GetOrderDocumentsResult> GetDocuments(Order order)
        {
            List<GetOrderDocumentsResult> orderDocumentResult = new List<GetOrderDocumentsResult>();
            createDocumentsResponseType response = CreateDocuments(order);
            if (response == null)
            {
                return null;
            }

            // A top-level fault (a code above 0 or any fault text) fails every requested type with
            // the same code and text, and logs it once per type.
            if (response.errors != null && (response.errors.faultCode > 0 || !String.IsNullOrEmpty(response.errors.faultString)))
            {
                foreach (Order.DocumentType type in order.DocumentsToPrint)
                {
                    orderDocumentResult.Add(new GetOrderDocumentsResult(new ErrorCode(response.errors.faultCode, response.errors.faultString, ""), type));
                    EventLogger.Log.WriteError(String.Format("{0} ({1})", response.errors.faultString, response.errors.faultCode), EventLogger.Log.PanelEventCodes.OrdersDocumentsErrorFault);
                }
            }
            else if (response.documents != null)
            {
                foreach (Order.DocumentType type in order.DocumentsToPrint)
                {
                    String data = null;
                    bool isNoWaitingTimeDocumentErrorApi = false;
                    bool errorReported = false;

                    // Types other than VatInvoice, SalesConfirmation and FiscalReceipt get a null
                    // group here, so they fall to the missing-document branch below.
                    createdDocumentsOfType document = response.documents.GetDocumentType(type);
                    documentDataType docData = document?.GetDocumentFirstDataType(type);
                    int errorCode = 0;
                    if (document != null && docData != null)
                    {
                        // For a fiscal receipt a fault code of 1 is tolerated, because only codes
                        // above 1 count as errors, while other types fail on any code above 0.
                        // Example: a receipt with faultCode 1 and no fault text is read as data,
                        // but a VAT invoice with the same fault is reported.
                        if (type == Order.DocumentType.FiscalReceipt)
                        {
                            errorCode = 1;
                        }

                        // Fault code 11 bypasses the error check below. The document's content is
                        // still used if present, and if it is empty the fault is returned without
                        // being logged.
                        if (docData.error?.faultCode == 11)
                        {
                            isNoWaitingTimeDocumentErrorApi = true;
                        }

                        // A null error makes both comparisons false, so a document without an
                        // error object counts as successful.
                        if (!isNoWaitingTimeDocumentErrorApi && (docData.error?.faultCode > errorCode || !String.IsNullOrEmpty(docData.error?.faultString)))
                        {
                            orderDocumentResult.Add(new GetOrderDocumentsResult(new ErrorCode(docData.error.faultCode, docData.error.faultString, ""), type));
                            EventLogger.Log.WriteError("{0} ({1})".SafeFormat(docData.error.faultString, docData.error.faultCode), EventLogger.Log.PanelEventCodes.OrdersDocumentsDocumentTypeError);
                            errorReported = true;
                        }
                        else
                        {
                            // Fiscal receipts carry their content in the data entry, while other
                            // types use the group's pdf_base64.
                            if (type == Order.DocumentType.FiscalReceipt)
                            {
                                data = docData.data;
                            }
                            else
                            {
                                data = document.pdf_base64;
                            }
                        }
                    }
                    else
                    {
                        // When the group or its first data entry is absent, the result gets the
                        // generic message and the log gets the type-specific localization key.
                        orderDocumentResult.Add(addError(type));
                        EventLogger.Log.WriteError(LocExtensions.TranslateKey(GetErrorForDocumentType(type)), EventLogger.Log.PanelEventCodes.OrdersDocumentsDocumentTypeError);
                        errorReported = true;
                    }

                    // A type whose error was reported above gets no second, generic entry.
                    if (String.IsNullOrEmpty(data))
                    {
                        if (errorReported)
                        {
                        }
                        else if (isNoWaitingTimeDocumentErrorApi)
                        {
                            // Code 11 with empty content ends here, and its code and text are
                            // passed through as the result.
                            orderDocumentResult.Add(new GetOrderDocumentsResult(new ErrorCode(docData.error.faultCode, docData.error.faultString, ""), type));
                        }
                        else
                        {
                            // Reached when a document was present without error but its content
                            // was empty.
                            orderDocumentResult.Add(addError(type));
                            EventLogger.Log.WriteError(LocExtensions.TranslateKey("BrakDokumentowWOdpowiedzi"), EventLogger.Log.PanelEventCodes.OrdersDocumentsMissingDocument);
                        }
                    }
                    else
                    {
                        orderDocumentResult.Add(new GetOrderDocumentsResult(data, type));
                    }
                }
            }
            else
            {
                // The response has neither a fault nor a documents list, so every type gets the
                // generic error.
                foreach (Order.DocumentType type in order.DocumentsToPrint)
                {
                    orderDocumentResult.Add(addError(type));
                    EventLogger.Log.WriteError(LocExtensions.TranslateKey("BrakDokumentowWOdpowiedzi"), EventLogger.Log.PanelEventCodes.OrdersDocumentsMissingDocument);
                }
            }

            return orderDocumentResult;
        }

        /// <summary>
        /// Returns the service response, or null if every attempt failed or the setup before the
        /// calls threw. Exceptions are logged rather than rethrown.
        /// </summary>
        private static createDocumentsResponseType CreateDocuments(Order order)
        {
            createDocumentsResponseType response = null;
            try
            {
                Exception exception = null;
                int counter = 0;

                EndpointAddress endpointAddress = new EndpointAddress("https://" + Config.ShopName + "/edi/api-ordersdocuments.php");
                ApiOrdersDocumentsPortTypeClient ApiOrdersDocumentsClient = new ApiOrdersDocumentsPortTypeClient(new AACE.Session.HttpsBinding(), endpointAddress);
                Utils.AddUserAgent(ApiOrdersDocumentsClient.Endpoint);

                createDocumentsRequestType createDocumentsRequestType = new createDocumentsRequestType();
                createDocumentsRequestType.authenticate = new authenticateType();
                createDocumentsRequestType.authenticate.system_login = Config.PanelLogin;
                // The system key comes from the hashed panel password and the current server time
                // for the shop. It is computed once, before the retry loop, and reused by each
                // attempt.
                createDocumentsRequestType.authenticate.system_key = AACE.Session.GenerateKey(AACE.Session.HashPassword(Config.PanelPassword), PanelHelper.GetCurrentServerTime(Config.ShopName));

                // Builds one params entry per requested type, each naming only this order's serial
                // number. The array length equals DocumentsToPrint.Count, so i stays in range.
                createDocumentsRequestType.@params = new createDocumentParamType[order.DocumentsToPrint.Count];
                int i = 0;
                foreach (Order.DocumentType documentType in order.DocumentsToPrint)
                {
                    createDocumentsRequestType.@params[i] = new createDocumentParamType();
                    createDocumentsRequestType.@params[i].order_sn = new int[] { order.Sn };
                    createDocumentsRequestType.@params[i].document_type = FromOrderDocumentType(documentType);
                    // Without the Specified flag the XML serializer would leave document_type out
                    // of the request.
                    createDocumentsRequestType.@params[i].document_typeSpecified = true;
                    i++;
                }

                // Makes up to six calls: counter reaches 6 after the sixth attempt, and the
                // condition counter <= 5 stops the loop. A call that throws waits 300 ms before
                // retrying, while a call that returns null retries at once.
                do
                {
                    exception = null;
                    counter++;
                    try
                    {
                        response = ApiOrdersDocumentsClient.createDocuments(createDocumentsRequestType);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        System.Threading.Thread.Sleep(300);
                    }
                }
                while (response == null && counter <= 5);

                // exception is cleared at the start of each attempt, so only a failure of the last
                // attempt is logged. Earlier failures followed by a success leave no log entry.
                if (exception != null) EventLogger.Log.WriteError(exception.FullMessage(), EventLogger.Log.PanelEventCodes.OrdersDocumentsDownloadingError);
            }
            catch (Exception e)
            {
                EventLogger.Log.WriteError(e.FullMessage(), EventLogger.Log.PanelEventCodes.OrdersDocumentsDownloadingError);
                return response;
            }

            return response;
        }

        /// <summary>
        /// Any type other than the three listed is requested as a sales confirmation.
        /// </summary>
        private static allowedDocumentType FromOrderDocumentType(Order.DocumentType documentType)
        {
            switch (documentType)
            {
                case Order.DocumentType.VatInvoice: return allowedDocumentType.vat_invoice;
                case Order.DocumentType.SalesConfirmation: return allowedDocumentType.sales_confirmation;
                case Order.DocumentType.FiscalReceipt: return allowedDocumentType.fiscal_receipt;
                default: return allowedDocumentType.sales_confirmation;
            }
        }

        /// <summary>
        /// Returns the localization key for the per-type "document not in response" message, or an
        /// empty key for any other type.
        /// </summary>
        private static string GetErrorForDocumentType(Order.DocumentType documentType)
        {
            switch (documentType)
            {
                case Order.DocumentType.VatInvoice: return "BrakFakturyWOdpowiedzi";
                case Order.DocumentType.SalesConfirmation: return "BrakDokumentuSprzedazyWOdpowiedzi";
                case Order.DocumentType.FiscalReceipt: return "BrakParagonuWOdpowiedzi";
                default: return String.Empty;
            }
        }

        /// <summary>
        /// Builds an error result with code 0 whose message joins four translated sentences with ".
        /// ". The text is translated at the moment this is called.
        /// </summary>
        private static GetOrderDocumentsResult addError(Order.DocumentType documentType)
        {
            return new GetOrderDocumentsResult(new ErrorCode(0, LocExtensions.TranslateKey("PodczasPobieraniaDokumentuZAPIWystapilProblemZJegoTrescia") + ". " +
                    LocExtensions.TranslateKey("SzczegolyBleduZostalyZapisaneWDziennikuZdarzenAplikacjiFENROREXPrinter") + ". " +
                    LocExtensions.TranslateKey("SprobujPonowniePrzeprowadzicOstatniaOperacje") + ". " +
                    LocExtensions.TranslateKey("JesliProblemBedzieSiePowtarzalSkorzystajZGenerowaniaDokumentowDoZamowieniaZPoziomuPaneluAdministracyjnegoFENROREXShopCom"),
                    ""), documentType);
        }

        #endregion
    }
}
