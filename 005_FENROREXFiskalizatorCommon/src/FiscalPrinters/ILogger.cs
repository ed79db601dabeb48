/*
 * Logging contract with plain info and error messages plus a formatted variant.
 */
namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    public interface ILogger
    {
        void LogInfo(string info);

        void LogError(string message);

        /// <summary>
        /// Accepts any number of extra values after the text through params.
        /// </summary>
        void LogFormat(string info, params object[] data);                        
    }
}
