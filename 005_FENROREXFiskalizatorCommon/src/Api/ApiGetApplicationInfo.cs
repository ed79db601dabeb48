/*
 * Asks a fixed update server for application info and wraps the reply for inspection.
 * ApiGetApplicationInfo builds a request from the program id, product version, shop domain and UI
 * language, signs it with a daily hash, and returns null if the call throws.
 * ApiGetApplicationInfoResponse then reports whether the reply failed or the app is blocked,
 * renders the changelogs as HTML and parses the latest version.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using FENROREX.Fiskalizator.Common.ApiGetApplicationInfo;

namespace FENROREX.Fiskalizator.Common.Api
{
    public class ApiGetApplicationInfoResponse
    {
        readonly responseType _response;


        public ApiGetApplicationInfoResponse(responseType response)
        {
            _response = response;
        }


        public bool HasResponseErrors()
        {
            // A null response, which GetResponse yields on any exception, counts as an error;
            // otherwise any non-zero fault code does.
            return _response == null || _response.errors.faultCode != 0;
        }
        

        public bool IsBlockedApp()
        {
            var blockedCode = 1;

            // Only fault code 1 means blocked; with a null response or null errors, the comparison
            // is false.
            return _response?.errors?.faultCode == blockedCode;
        }


        public string GetMessage(Version programVersion)
        {
            string str = string.Format(AACE.Localization.LocExtensions.TranslateKey("UzywaszAktualnieWersjiXOdCzasuWydaniaTejWersjiPojawilySieNastepujaceZmiany"), programVersion.ToString()) + ": <br/><br/>";

            // Each entry adds its version as a bold list item, followed by its changelog text
            // unchanged.
            foreach (var s in _response.result.versions)
            {
                str += $"</br><li style=\"margin:0px 10px;\"><b>{s.version}:</b></li></br>";
                str += s.changelog;
            }

            return str;
        }

        public Version GetLastVersionResponse()
        {
            string getLastV = this._response.result.lastVersion;

            return !string.IsNullOrEmpty(getLastV) ? new Version(getLastV) : new Version(0, 0, 0, 0);
        }
    }
    
    public class ApiGetApplicationInfo
    {
        const string SECRET = "APP_INFO_SECRET_PLACEHOLDER";

        public responseType GetApplicationInfo()
        {
            var client = GetPortTypeClient();
            var request = new requestType();

            request.appId = Convert.ToInt32(LicenceInfo.programId);
            request.appVersion = Application.ProductVersion;
            request.domain = Config.ShopName;
            request.lang = GetLang();
            request.hash = GetHash(request);
            var response = GetResponse(client, request);

            return response;
        }

        string GetLang()
        {
            // Only EN and DE map to other codes; every other language falls back to "pol".
            var lang = "pol";

            switch (AACE.Localization.Loc.CurrentLang)
            {
                case AACE.Localization.Lang.EN:
                    lang = "eng";
                    break;
                case AACE.Localization.Lang.DE:
                    lang = "ger";
                    break;
            }

            return lang;
        }

        string GetHash(requestType request)
        {
            // The hashed text joins domain, appId, SECRET and the local date as yyyyMMdd. The same
            // request fields therefore give a different hash on each calendar day of the local
            // clock.
            var hash = AACE.Session.HashPassword($"{request.domain}{request.appId.ToString()}{SECRET}{DateTime.Now.ToString("yyyyMMdd")}");

            return hash;
        }

        getApplicationInfoPortTypeClient GetPortTypeClient()
        {
            var binding = new BasicHttpBinding();
            // Every size and reader quota is raised to int.MaxValue, so no reply is rejected for
            // its size.
            binding.MaxBufferPoolSize = 2147483647;
            binding.MaxBufferSize = 2147483647;
            binding.MaxReceivedMessageSize = 2147483647;
            binding.ReaderQuotas.MaxArrayLength = 2147483647;
            binding.ReaderQuotas.MaxBytesPerRead = 2147483647;
            binding.ReaderQuotas.MaxDepth = 2147483647;
            binding.ReaderQuotas.MaxNameTableCharCount = 2147483647;
            binding.TransferMode = TransferMode.Buffered;
            // Transport mode makes the binding require HTTPS, matching the https address.
            binding.Security.Mode = BasicHttpSecurityMode.Transport;
            var address = new EndpointAddress("https://www.app-updates.example/edi/getApplicationInfo.php");
            var client = new getApplicationInfoPortTypeClient(binding, address);
            return client;
        }

        responseType GetResponse(getApplicationInfoPortTypeClient client, requestType request)
        {
            responseType response = null;

            try
            {
                response = client.getApplicationInfo(request);
            }
            catch
            {

            }

            return response;
        }
    }
}
