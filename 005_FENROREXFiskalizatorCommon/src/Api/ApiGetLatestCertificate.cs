/*
 * Supplies the remote inputs for certificate updates. One part is a SOAP call that returns the
 * latest certificate data encrypted for the caller. The other is a download of the RSA keyset used
 * to encrypt the caller's key and IV. CertificateManager reads the keyset first, then sends its
 * RSA-encrypted AES key and IV through GetPanelLatestCertificate.
 */
using System;
using System.Net;
using System.Threading;
using AACE;
using EventLogger;
using FENROREX.Fiskalizator.Common.ApiGetLatestCertificateService;

namespace FENROREX.Fiskalizator.Common.Api
{
    public class ApiGetLatestCertificate
    {
        /// <summary>
		/// Pobiera klucz publiczny i część prywatną certyfikatu używanego do generowania certyfikatów.
		/// </summary>
		/// <param name="encryptedKey">Zaszyfrowany klucz.</param>
		/// <param name="encryptedIv">Zaszyfrowany wektor iv.</param>
		/// <returns>Odpowiedź z SvcFiskalizator.</returns>
        public static ResponseType GetPanelLatestCertificate(string encryptedKey, string encryptedIv)
        {
            ResponseType result = null;

            try
            {
                int i = 0;

                var address = new System.ServiceModel.EndpointAddress($"https://{Config.ShopName}/api/?gate=fiskalizator/getLatestCertificate/104/soap");
                var client = new ApiFiskalizatorPortTypeClient(new Session.HttpsBinding(), address);
                Utils.AddUserAgent(client.Endpoint);

                var prm = new RequestType();
                prm.authenticate = new authenticateType();
                prm.authenticate.userLogin = Config.PanelLogin;
                prm.authenticate.authenticateKey = Session.GenerateKey(Session.HashPassword(Config.PanelPassword), PanelHelper.GetCurrentServerTime(Config.ShopName));

                prm.@params = new paramsType();
                // Both values arrive already Base64-encoded from the caller.
                prm.@params.cipherKey = encryptedKey;
                prm.@params.iv = encryptedIv;

                do
                {
                    i++;
                    try
                    {
                        result = client.getLatestCertificate(prm);
                    }
                    catch
                    {
                        Thread.Sleep(300);
                        // On the fifth attempt that throws, the exception is rethrown, so at most
                        // five attempts fail by exception. A null reply without an exception does
                        // not count toward that limit, and the loop stops after the sixth try.
                        if (i == 5)
                            throw;
                    }
                }
                while (result == null && i <= 5);
            }
            catch (Exception e)
            {
                // Every failure, including the rethrown one, is logged and then propagated, unlike
                // the other API wrappers, which return null.
                Log.WriteError(e.FullMessage());
                throw;
            }

            return result;
        }
        /// <summary>
        /// Pobiera klucz RSA do szyfrowania hasła wniosku
        /// </summary>
        /// <returns>JSON</returns>
        public static string GetPublicKeyset()
        {
            using (WebClient webClient = new WebClient())
            {
                // The JSON is returned unparsed; CertificateManager deserializes it and uses the
                // key with the latest date.
                var jsonRaw = webClient.DownloadString($"https://{Config.ShopName}/data/keyset.json");
                return jsonRaw;
            }
        }
    }
}
