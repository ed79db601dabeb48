/*
 * Calls a server-time SOAP service hosted under the shop's host name, both to read the server
 * clock and to test a login. The login checks first fetch the server time through
 * GetCurrentServerTime and build the authentication key from the password and that time. They then
 * make a second, authenticated call and read its fault code. Server time is cached in static
 * fields: the last fetched value plus a stopwatch started at that fetch.
 */
using AACE;
using FENROREX.Fiskalizator.Common.GetServerTime;
using System;
using System.Diagnostics;
using System.ServiceModel;

namespace FENROREX.Fiskalizator.Common
{
    public class PanelHelper
    {
        /// <summary>
        /// Together with the stopwatch, this lets a cached call return lastServerTime plus the time
        /// elapsed since it was fetched.
        /// </summary>
        static DateTime lastServerTime = DateTime.MinValue;
        static Stopwatch serverTimeElapsedTimer = new Stopwatch();

        /// <summary>
        /// Returns "ok" for fault code 0, a translated wrong-login text for 1 and the service's
        /// fault string for any other code. A null response or a connection failure returns a
        /// translated text.
        /// </summary>
        public static string ChceckPanelConnection(string login, string pass, string shopName)
        {
            try
            {
                // Message size limits and reader quotas are raised to int.MaxValue so large
                // responses are not rejected, and Transport security means the call goes over
                // HTTPS.
                BasicHttpBinding bh = new BasicHttpBinding();
                bh.MaxBufferPoolSize = 2147483647;
                bh.MaxBufferSize = 2147483647;
                bh.MaxReceivedMessageSize = 2147483647;
                bh.ReaderQuotas.MaxArrayLength = 2147483647;
                bh.ReaderQuotas.MaxBytesPerRead = 2147483647;
                bh.ReaderQuotas.MaxDepth = 2147483647;
                bh.ReaderQuotas.MaxNameTableCharCount = 2147483647;
                bh.TransferMode = System.ServiceModel.TransferMode.Buffered;
                bh.Security.Mode = BasicHttpSecurityMode.Transport;

                EndpointAddress ea = new EndpointAddress("https://" + shopName + "/edi/api-getservertime.php");

                getServerTimePortTypeClient soapClient = new getServerTimePortTypeClient(bh, ea);
                authenticateType authType = new authenticateType();

                authType.system_login = login;
                // The password is hashed before key generation here, while CheckUser passes it to
                // GenerateKey as given.
                authType.system_key = Session.GenerateKey(Session.HashPassword(pass), GetCurrentServerTime(shopName));


                requestType request = new requestType();
                request.authenticate = authType;

                responseType response = soapClient.getServerTime(request);

                if (response != null)
                {
                    if (response.errors.faultCode == 0)
                    {
                        return "ok";
                    }
                    else if (response.errors.faultCode == 1)
                    {
                        return AACE.Localization.LocExtensions.TranslateKey("BlednyLoginLubHaslo") + ". ";
                    }
                    else
                    {
                        return response.errors.faultString;
                    }
                }
                else
                {
                    return AACE.Localization.LocExtensions.TranslateKey("SprawdxPolaczenieZInternetem");
                }
            }
            catch (Exception e)
            {
                // A shop name that does not form a valid URI surfaces as UriFormatException from
                // the EndpointAddress constructor. Unreachable hosts raise endpoint or web
                // exceptions, which share one message.
                if (e is UriFormatException)
                {
                    return AACE.Localization.LocExtensions.TranslateKey("AdresSklepuNieJestPrawidlowymAdresemURL");
                }
                else if (e is EndpointNotFoundException)
                {
                    return AACE.Localization.LocExtensions.TranslateKey("BrakPolaczeniaZInternetemLubBlednaNazwaSklepu");
                }
                else if (e is System.Net.WebException)
                {
                    return AACE.Localization.LocExtensions.TranslateKey("BrakPolaczeniaZInternetemLubBlednaNazwaSklepu");
                }
                else
                {
                    return AACE.Localization.LocExtensions.TranslateKey("WystapilBladBlad") + ": " + e.ToString();
                }
            }
        }

        /// <summary>
        /// Falls back to local DateTime.Now for an empty shop name, a null response, a response
        /// without a time or any exception. Only a successful fetch updates the cache.
        /// </summary>
        public static DateTime GetCurrentServerTime(string shopName, bool useCache = false)
        {
            var dateTime = DateTime.Now;
            if (!string.IsNullOrEmpty(shopName))
            {
                // The cache is used only when requested, after at least one successful fetch and
                // for under 12 hours from it. Callers in this class use the default false, so they
                // always query the server.
                if (useCache && serverTimeElapsedTimer.IsRunning && serverTimeElapsedTimer.Elapsed.TotalHours < 12)
                {
                    dateTime = lastServerTime + serverTimeElapsedTimer.Elapsed;
                    return dateTime;
                }

                try {
                    BasicHttpBinding bh = new BasicHttpBinding();
                    bh.MaxBufferPoolSize = 2147483647;
                    bh.MaxBufferSize = 2147483647;
                    bh.MaxReceivedMessageSize = 2147483647;
                    bh.ReaderQuotas.MaxArrayLength = 2147483647;
                    bh.ReaderQuotas.MaxBytesPerRead = 2147483647;
                    bh.ReaderQuotas.MaxDepth = 2147483647;
                    bh.ReaderQuotas.MaxNameTableCharCount = 2147483647;
                    bh.TransferMode = System.ServiceModel.TransferMode.Buffered;
                    bh.Security.Mode = BasicHttpSecurityMode.Transport;

                    EndpointAddress ea = new EndpointAddress("https://" + shopName + "/edi/api-getservertime.php");

                    getServerTimePortTypeClient soapClient = new getServerTimePortTypeClient(bh, ea);
                    // The time request carries no authentication.
                    requestType request = new requestType();
                    responseType response = soapClient.getServerTime(request);

                    if (response != null && response.timeSpecified)
                    {
                        dateTime = DateTimeFromUnixTimestamp(response.time);
                        // IsDaylightSavingTime treats the epoch-based value as local time. The
                        // value is shifted by 2 hours when it falls in daylight saving time and by
                        // 1 hour otherwise, so a timestamp of 3600 becomes the epoch plus 1 hour,
                        // then plus 1 or 2 more.
                        if (dateTime.IsDaylightSavingTime())
                        {
                            dateTime = dateTime.AddHours(2);
                        }
                        else
                        {
                            dateTime = dateTime.AddHours(1);
                        }

                        lastServerTime = dateTime;
                        // Stop, Reset and Start restart the stopwatch from zero, so elapsed time
                        // is measured from this fetch.
                        serverTimeElapsedTimer.Stop();
                        serverTimeElapsedTimer.Reset();
                        serverTimeElapsedTimer.Start();
                    }
                }
                catch
                {
                    dateTime = DateTime.Now;
                }
            }

            return dateTime;
        }

        /// <summary>
        /// Adds the seconds to the epoch with an unspecified DateTimeKind. For example, 86400 gives
        /// one day after the epoch, and negative values fall before it.
        /// </summary>
        public static DateTime DateTimeFromUnixTimestamp(int timestamp)
        {
            DateTime converted = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return converted.AddSeconds(timestamp);
        }

        public static bool CheckUser(string login, string pass, string shopName)
        {
            // Starts as true: only a response with fault code 1 makes the result false. Any
            // exception, including a failed connection, leaves it true.
            bool good = true;
            try
            {
                BasicHttpBinding bh = new BasicHttpBinding();
                bh.MaxBufferPoolSize = 2147483647;
                bh.MaxBufferSize = 2147483647;
                bh.MaxReceivedMessageSize = 2147483647;
                bh.ReaderQuotas.MaxArrayLength = 2147483647;
                bh.ReaderQuotas.MaxBytesPerRead = 2147483647;
                bh.ReaderQuotas.MaxDepth = 2147483647;
                bh.ReaderQuotas.MaxNameTableCharCount = 2147483647;
                bh.ReaderQuotas.MaxStringContentLength = 2147483647;
                bh.TransferMode = System.ServiceModel.TransferMode.Buffered;
                bh.Security.Mode = BasicHttpSecurityMode.Transport;

                EndpointAddress ea = new EndpointAddress("https://" + shopName + "/edi/api-getservertime.php");

                getServerTimePortTypeClient soapClient = new getServerTimePortTypeClient(bh, ea);
                authenticateType authType = new authenticateType();

                authType.system_login = login;
                authType.system_key = Session.GenerateKey(pass, GetCurrentServerTime(shopName));

                requestType request = new requestType();
                request.authenticate = authType;
                responseType response = soapClient.getServerTime(request);

                if (response != null)
                {
                    if (response.errors.faultCode == 1)
                    {
                        good = false;
                    }
                }
            }
            catch
            {

            }
            return good;

        }
    }
}
