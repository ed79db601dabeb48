/*
 * Registers this device with the shop panel's app subscription SOAP service and turns the reply
 * into a user message. SetActive builds an HTTPS client for the shop host and authenticates with
 * the panel login plus a key derived from the hashed password and server time. It sends the device
 * ids, a system summary and a salted hash, and returns the response, or null on any failure.
 * GetErrorMessageBox maps null to the translated connection error, and a disabled subscription to
 * the system summary with an optional waiting hint.
 */
using System;
using System.Linq;
using System.Management;
using System.ServiceModel;
using AACE;
using System.Windows.Forms;
using FENROREX.Fiskalizator.Common.ApiAppSubscriptionSetActive;
using EventLogger;
using AACE.Localization;

namespace FENROREX.Fiskalizator.Common
{
	public class AppSubscriptionSetActive
	{     
        private readonly string _panelLogin;
        private readonly string _panelPassword;
        private readonly string _shopName;
        private const string _errorConnectWIthPanel = "BladPolaczeniaZPanelemSklepu";

        /// <summary>
        /// Reads the panel credentials and shop name from Config once; later Config changes do not
        /// affect this instance.
        /// </summary>
        public AppSubscriptionSetActive()
        {
            _panelLogin = Config.PanelLogin;
            _panelPassword = Config.PanelPassword;
            _shopName = Config.ShopName;
        }
        public AppSubscriptionSetActive(string panelLogin, string panelPassword, string shopName)
        {
            _panelLogin = panelLogin;
            _panelPassword = panelPassword;
            _shopName = shopName;
        }

        public setActiveResponseType SetActive()
        {
            appSubscriptionPortTypeClient portTypeClient = GetPortTypeClient();

            setActiveRequestType request = new setActiveRequestType();

            request.authenticate = GetAuthenticate();
            request.@params = GetParams();

            var response = GetResponse(portTypeClient, request);

            return response;
        }


        public static bool IsErrorConnectWithPanel(string message)
        {
            // Matches whether or not the message was already translated.
            return (_errorConnectWIthPanel == message||_errorConnectWIthPanel.TranslateKey() == message);
        }

        public string GetErrorMessageBox(setActiveResponseType response)
        {
            if (response == null)
            {
                return $"{_errorConnectWIthPanel.TranslateKey()}";
            }


            string error = "";
            // A non-zero fault code sets the fault text, but a disabled subscription below
            // replaces it.
            if (response.errors.faultCode != 0)
            {
                error = response.errors.faultString;
            }

            if (response?.result != null)
            {
                if (response.result.subscriptionType == subscriptionType.disable)
                {
                    error = AppSubscriptionHelper.GetAppSubscriptionInfo();
                    if (response.result.minutesToWaitForFreeSubscription > 0)
                    {
                        // Minutes are rounded up to whole hours: 61 minutes gives ceil(1.02) = 2,
                        // shown as "2 h", and 60 minutes gives "1 h".
                        int hours = (int)Math.Ceiling((double)response.result.minutesToWaitForFreeSubscription / 60);
                        error += Environment.NewLine + string.Format("JesliPosiadaszJuzAktywnaSubskrypcjeANieChceszDodawacNowejToPoczekajXIPolaczSiePonownieZTegoUrzadzenia".TranslateKey(), (hours.ToString() + " h"));
                    }

                }
            }


            return error;
        }

        private authenticateType GetAuthenticate()
        {
            authenticateType authenticateType = new authenticateType();
            authenticateType.systemLogin = _panelLogin;
            // The key depends on the shop's server time, fetched with caching enabled, as well as
            // on the hashed password.
            authenticateType.systemKey = Session.GenerateKey(AACE.Session.HashPassword(_panelPassword), PanelHelper.GetCurrentServerTime(_shopName, true));

            return authenticateType;
        }

        private paramsType GetParams()
        {
            paramsType parametersType = new paramsType();
            parametersType.deviceId = AppSubscriptionHelper.GetDeviceId();
            parametersType.oldDeviceId = AppSubscriptionHelper.GetOldDeviceId();
            parametersType.info = GetInfo();
            parametersType.programType = programType.normal;
            // Must come after deviceId is set, because BuildHash reads it from this object.
            parametersType.hash = BuildHash(parametersType);

            return parametersType;
        }

        private string GetInfo()
        {
            string[] values =
            {
                AppSubscriptionHelper.GetOsName(),
                Environment.MachineName,
                "Version: " + Application.ProductVersion,
            };

            // Produces text of the form "OS caption; machine name; Version: product version".
            var info = string.Join("; ", values);

            return info;
        }
        private appSubscriptionPortTypeClient GetPortTypeClient()
        {
            BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
            // All size quotas are raised to int.MaxValue so large replies are not rejected by the
            // binding's defaults. Transport mode requires the https address below.
            basicHttpBinding.MaxBufferPoolSize = 2147483647;
            basicHttpBinding.MaxBufferSize = int.MaxValue;
            basicHttpBinding.MaxReceivedMessageSize = 2147483647;
            basicHttpBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxDepth = int.MaxValue;
            basicHttpBinding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            basicHttpBinding.TransferMode = TransferMode.Buffered;
            basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            EndpointAddress address = new EndpointAddress($"https://{_shopName}/api/?gate=appsubscription/setActive/42/soap");
            appSubscriptionPortTypeClient portTypeClient = new appSubscriptionPortTypeClient(basicHttpBinding, address);

            return portTypeClient;
        }
        private string BuildHash(paramsType parametersType)
        {
            // Joins the device id, an underscore, the salt and the server date in yyyy-MM-dd form,
            // then applies the same password hashing that the login key uses.
            string hash = Session.HashPassword(parametersType.deviceId + "_" + AppSubscriptionHelper.SALT_DEVICE_ID + AppSubscriptionHelper.GetDate(true));
            return hash;
        }

        private setActiveResponseType GetResponse(appSubscriptionPortTypeClient client, setActiveRequestType request)
        {
            // Adds the user agent behavior only if the endpoint does not have it yet.
            Utils.AddUserAgent(client.Endpoint);
            setActiveResponseType response = null;
            // Any exception, including network or SOAP faults, is swallowed and yields null, which
            // GetErrorMessageBox reports as a panel connection error.
            try
            {
                response = client.setActive(request);
            }
            catch
            {
            }
            return response;
        }
    }
}
