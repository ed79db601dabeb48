/*
 * Fetches the printer list defined on the panel through a SOAP call on the shop host. It
 * authenticates with the panel login and a time-based key, and sends the instance validation key
 * as a parameter. The call is retried, and any failure ends in a null result rather than an
 * exception, so callers must check for null.
 */
using System;
using System.ServiceModel;
using System.Threading;
using AACE;
using FENROREX.Fiskalizator.Common.ApiFiskalizatorGetPanelPrintersService;

namespace FENROREX.Fiskalizator.Common.Api
{
    public class ApiFiskalizatorGetPanelPrinters
    {
        /// <summary>
        /// Pobiera drukarki zdefiniowane na panelu.
        /// </summary>
        /// <returns>Lista drukarek.</returns>
        public static getPanelPrintersResponseType GetPanelPrinters()
        {
            getPanelPrintersResponseType result = null;

            try
            {
                var address = new EndpointAddress(string.Format("https://{0}/api/?gate=fiskalizator/getPanelPrinters/78/soap", Config.ShopName));
                var client = new ApiFiskalizatorPortTypeClient(
                    new Session.HttpsBinding(),
                    address
                );
                Utils.AddUserAgent(client.Endpoint);

                var request = new getPanelPrintersRequestType();
                request.authenticate = new authenticateType();
                request.authenticate.userLogin = Config.PanelLogin;
                // The key is built once, before the retries, so every attempt sends the same
                // value.
                request.authenticate.authenticateKey = Session.GenerateKey(
                    Session.HashPassword(Config.PanelPassword),
                    PanelHelper.GetCurrentServerTime(Config.ShopName)
                );
                request.@params = new paramsType();
                request.@params.instanceAccessKey = Config.ValidationKey;

                // c counts attempts. The loop stops once a reply is non-null, or after the sixth
                // try, because c reaches 6 before the condition fails. Each attempt that throws
                // waits 300 ms.
                int c = 0;
                do
                {
                    c++;
                    try
                    {
                        result = client.getPanelPrinters(request);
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

            return result;
        }
    }
}
