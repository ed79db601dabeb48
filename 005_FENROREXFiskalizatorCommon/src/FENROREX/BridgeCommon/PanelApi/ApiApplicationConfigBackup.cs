/*
 * Uploads the program, fiscal printer and document printer configuration files to the shop panel's
 * SOAP backup endpoint. SetConfigBackup builds a client for the shop host and an authenticate
 * block from the panel login plus a key derived from the hashed password and server time. It also
 * builds a params block with the device id, a date-salted hash, the server timestamp and the three
 * base64-encoded files. The request is then sent with retries, and panel credentials and the shop
 * name are read from Config at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AACE;
using EventLogger;
using FENROREX.Fiskalizator.Common;
using FENROREX.Fiskalizator.Common.Api.Backup;
using System.Xml.Serialization;
using FENROREX.Fiskalizator.Common.ApplicationsConfigurationBackup;

namespace FENROREX.BridgeCommon.PanelApi
{
    public class ApiApplicationConfigBackup
    {
        readonly string _panelLogin;
        readonly string _panelPassword;
        readonly string _shopName;

        public ApiApplicationConfigBackup()
        {
            _panelLogin = Config.PanelLogin;
            _panelPassword = Config.PanelPassword;
            _shopName = Config.ShopName;
        }

        public responseType SetConfigBackup(
            string configFile,
            string printersConfigFile,
            string documentsPrinterConfigFile)
        {
            applicationsPortTypeClient client = GetPortTypeClient();

            requestType requestObj = new requestType();
            requestObj.authenticate = GetAuthenticate();
            requestObj.@params = GetParams(configFile, printersConfigFile, documentsPrinterConfigFile);

            responseType response = GetResponse(client, requestObj);

            return response;
        }

        private paramsType GetParams(
            string configFile,
            string printersConfigFile,
            string documentsPrinterConfigFile)
        {
            paramsType pType = new paramsType();
            pType.deviceId = AppSubscriptionHelper.GetDeviceId();
            // The hash is built from deviceId, so deviceId must be assigned first. It also
            // includes the server date, so it changes from day to day.
            pType.hash = BuildHash(pType);
            pType.date = GetDate();
            // Each file is base64-encoded here and then wrapped in its own configType, in the
            // order program, fiscal printers, document printers.
            pType.configs = GetConfig(AACE.Encryption.Base64.Base64Encode(configFile), 
                AACE.Encryption.Base64.Base64Encode(printersConfigFile),
                AACE.Encryption.Base64.Base64Encode(documentsPrinterConfigFile));
            pType.encryptionMethod = "AES";
            return pType;
        }

        private configType[] GetConfig(string configFile, string printersConfigFile, string documentsPrinterConfigFile)
        {
            return new List<configType>
                {
                    new configType().AddProgramConfigFile(configFile),
                    new configType().AddFiscalPrintersConfigFile(printersConfigFile),
                    new configType().AddDocumentsPrintersProgramConfigFile(documentsPrinterConfigFile)
                }.ToArray()
                ;
        }

        /// <summary>
        /// Retries only when the call throws. After six failed attempts the last exception is
        /// rethrown.
        /// </summary>
        private responseType GetResponse(applicationsPortTypeClient client, requestType request)
        {
            FENROREX.Fiskalizator.Common.Utils.AddUserAgent(client.Endpoint);
            Exception exception = null;
            responseType response = null;
            // The loop allows up to six calls and stops at the first non-null response; a call
            // that returns null without throwing also loops again.
            int progressiveAttempts = 0;
            do
            {
                progressiveAttempts += 1;
                try
                {
                    response = client.insertConfigurationBackup(request);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    // A 300 ms pause follows each throwing call, so six failures add about 1.8 s
                    // of waiting on top of the call times.
                    Thread.Sleep(300);
                }
            } while (response == null && (progressiveAttempts <= 5));

            // If every attempt returned null without throwing, null reaches the caller instead of
            // an exception.
            if (response == null && exception != null)
                throw exception;
            return response;
        }

        private string BuildHash(paramsType @params)
        {
            string hash =
                (Session.HashPassword(
                    (@params.deviceId + "_" + "HASH_SALT_PLACEHOLDER" + GetDateHash())));

            return hash;
        }

        public static string GetDate()
        {
            var serverTime = PanelHelper.GetCurrentServerTime(Config.ShopName);
            return string.Format("{0:yyyy-MM-dd HH:mm:ss}", serverTime);
        }

        /// <summary>
        /// GetDate and GetDateHash each query the panel server clock separately, so the hashed date
        /// and the sent timestamp come from two calls.
        /// </summary>
        public static string GetDateHash()
        {
            var serverTime = PanelHelper.GetCurrentServerTime(Config.ShopName);
            return string.Format("{0:yyyy-MM-dd}", serverTime);
        }

        private applicationsPortTypeClient GetPortTypeClient()
        {
            var httpsBiding = new AACE.Session.HttpsBinding();

            // The host is the configured shop name, reached over HTTPS.
            System.ServiceModel.EndpointAddress endpointAddress =
                new System.ServiceModel.EndpointAddress("https://" + Config.ShopName + "/api/?gate=applications/insertConfigurationBackup/78/soap");

            applicationsPortTypeClient client = new applicationsPortTypeClient(httpsBiding, endpointAddress);

            return client;
        }

        private authenticateType GetAuthenticate()
        {
            authenticateType aType = new authenticateType();
            aType.userLogin = Config.PanelLogin;
            // The key combines the hashed panel password with the current server time fetched for
            // the shop.
            aType.authenticateKey = Session.GenerateKey(Session.HashPassword(_panelPassword), PanelHelper.GetCurrentServerTime(_shopName));
            return aType;
        }
    }
}
