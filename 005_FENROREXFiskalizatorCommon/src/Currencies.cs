/*
 * Fetches the list of currencies from the shop's SOAP currency service once and keeps it in static
 * fields for the rest of the process. GetCurrencies builds an authenticated request and calls the
 * service with retries. On a non-empty, error-free answer it stores the list, picks out the PLN
 * entry and sets hasCurrencies. PlnType triggers that fetch on first read. Faulty or empty answers
 * leave the cache unset, so the next call asks again.
 */
using AACE;
using FENROREX.Fiskalizator.Common.GetCurrenciesService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common
{
    public static class Currencies
    {
        /// <summary>
        /// Set only after a successful fetch; once true, GetCurrencies and PlnType return cached
        /// values without a network request.
        /// </summary>
        private static bool hasCurrencies = false;
        private static List<currenciesType> currencies = new List<currenciesType>();
        /// <summary>
        /// Stays null until a fetch succeeds, and also stays null when the returned list has no
        /// entry whose id is PLN.
        /// </summary>
        private static currenciesType plnType = null;
        public const string PLN = "PLN";

        public static currenciesType PlnType
        {
            get
            {
                if (!hasCurrencies)
                    GetCurrencies();
                return plnType;
            }
        }

        public static List<currenciesType> GetCurrencies()
        {
            if (hasCurrencies)
                return currencies;
            responseType response = null;
            try
            {
                Exception internalException = null;
                int s = 0;
                EndpointAddress endpoint = new EndpointAddress("https://" + Config.ShopName + "/edi/api-getcurrencies.php");
                getCurrenciesPortTypeClient client = new getCurrenciesPortTypeClient(new AACE.Session.HttpsBinding(), endpoint);


                requestType request = new requestType();
                request.authenticate = new authenticateType();
                request.authenticate.system_login = Config.PanelLogin;
                // The key is built once, from the hashed panel password and the shop's current
                // server time, and the same request is reused for every retry below.
                request.authenticate.system_key = AACE.Session.GenerateKey(
                    AACE.Session.HashPassword(Config.PanelPassword), PanelHelper.GetCurrentServerTime(Config.ShopName)
                    );

                // Up to six attempts are made: the loop stops once s reaches 6, and each failed
                // attempt waits 300 ms first. internalException is cleared at the start of each
                // pass, so only a failure of the final attempt is rethrown.
                do
                {
                    internalException = null;
                    s++;
                    try
                    {
                        response = client.getCurrencies(request);
                    }
                    catch (Exception e)
                    {
                        internalException = e;
                        System.Threading.Thread.Sleep(300);
                    }
                } while (response == null && !(s > 5));
                if (internalException != null)
                    throw internalException;

                // Reaching here means no earlier fetch succeeded, so this returns the initial
                // empty list and leaves hasCurrencies false; the next call repeats the request.
                if (response == null || (response.errors != null && response.errors.faultCode != 0))
                    return currencies;
                else if (response.currencies == null || response.currencies.Length < 1)
                    return currencies;
                else
                {
                    currencies = response.currencies.ToList();
                    plnType = currencies.Find(x => x.id == PLN);
                    hasCurrencies = true;
                    return currencies;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
