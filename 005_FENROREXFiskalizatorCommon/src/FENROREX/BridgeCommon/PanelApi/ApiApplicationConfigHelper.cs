/*
 * Sends a configuration backup and reduces the panel's reply to a boolean, logging the fault when
 * the reply reports one.
 */
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using Newtonsoft.Json;
using FENROREX.Fiskalizator.Common.ApplicationsConfigurationBackup;

namespace FENROREX.BridgeCommon.PanelApi
{
    public class ApiApplicationConfigHelper
    {
        public bool SendBackup(string configFile, 
            string printersConfigFile, 
            string documentsPrinterConfigFile)
        {
            var apiBackup = new ApiApplicationConfigBackup();
            return ValidResponse(apiBackup.SetConfigBackup(configFile, printersConfigFile, documentsPrinterConfigFile));
        }

        private bool ValidResponse(responseType resp)
        {
            // Failure needs both a positive faultCode and a non-empty faultString; a null response
            // or null errors yields true. Exceptions from the upload are not caught here and pass
            // to the caller.
            if (resp?.errors?.faultCode > 0 &&
                !string.IsNullOrEmpty(resp?.errors?.faultString))
            {
                EventLogger.Log.WriteError(
                    $"{"BladPrzyWysylaniuKonfiguracji".TranslateKey()}" + " " +
                    $"{resp.errors.faultCode}: " +
                    $"{resp.errors.faultString}");
                return false;
            }

            return true;
        }
    }
}
