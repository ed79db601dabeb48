/*
 * Forwards payment-form log messages to the static EventLogger Log, writing info and format
 * messages as information entries and errors as error entries.
 */
using EventLogger;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    internal class ActiveFiscalPrinterLogger : ILogger
    {
        public void LogInfo(string info)
        {
            Log.WriteInformation(info);
        }

        public void LogError(string message)
        {
            Log.WriteError(message);
        }

        public void LogFormat(string info, params object[] data)
        {
            // string.Format throws FormatException when the template refers to a placeholder index
            // that the data array does not supply.
            var message = string.Format(info, data);
            LogInfo(message);
        }
    }
}
