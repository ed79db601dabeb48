/*
 * Fetches receipt documents from the orders-documents SOAP service on the shop host. It passes the
 * caller's params through unchanged, together with a time-based authentication key. The call is
 * tried up to six times, pausing 300 ms after each one that throws. Every failure ends in a null
 * result, which the caller must check.
 */
using System;
using System.ServiceModel;
using System.Threading;
using AACE;
using FENROREX.Fiskalizator.Common.PrinterGetDocumentsService;

namespace FENROREX.Fiskalizator.Common.Api
{
    public class ApiPrinterGetDocuments
    {
        /// <summary>
        /// Pobiera paragony
        /// </summary>
        /// <param name="params">Parametry paragonu.</param>
        /// <returns>Informacje o paragonie.</returns>
        public static printerGetDocumentsResponseType GetDocuments(printerGetDocumentsParamsType @params)
        {
            printerGetDocumentsResponseType result = null;

            try
            {
                var address = new EndpointAddress(
                    string.Format("https://{0}/api/?gate=ordersdocuments/printerGetDocuments/80/soap", Config.ShopName)
                );
                var client = new ApiOrdersDocumentsPortTypeClient(
                    new Session.HttpsBinding(),
                    address
                );
                Utils.AddUserAgent(client.Endpoint);

                var request = new printerGetDocumentsRequestType();
                request.authenticate = new authenticateType();
                request.authenticate.userLogin = Config.PanelLogin;
                // The key is computed once before retrying, so all attempts carry the same value.
                request.authenticate.authenticateKey = Session.GenerateKey(
                    Session.HashPassword(Config.PanelPassword),
                    PanelHelper.GetCurrentServerTime(Config.ShopName)
                );
                request.@params = @params;

                int c = 0;
                do
                {
                    c++;
                    try
                    {
                        result = client.printerGetDocuments(request);
                    }
                    catch (Exception)
                    {
                        Thread.Sleep(300);
                    }
                }
                while (result == null && c <= 5);
            }
            catch (Exception)
            {
            }

            // The result is null when building the client or request throws, or when every attempt
            // failed or returned null.
            return result;
        }
    }
}
