/*
 * Implements ILogger with methods that discard every message, so callers can log without checking
 * whether logging is switched on.
 */
namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    internal class DummyLogger : ILogger
    {
        public void LogInfo(string info)
        {
            // Do Nothing
        }

        public void LogError(string message)
        {
            // Do Nothing
        }

        public void LogFormat(string info, params object[] data)
        {
            // Do nothing
        }
    }
}
