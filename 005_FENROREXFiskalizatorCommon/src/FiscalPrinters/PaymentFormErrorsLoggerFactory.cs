/*
 * Lazily creates the single ILogger used by the payment-form converters.
 * PreSettings.LogPaymentFormErrors is read on the first call only, and the chosen logger is cached
 * for the rest of the process.
 */
namespace FENROREX.Fiskalizator.Common.FiscalPrinters
{
    internal class PaymentFormErrorsLoggerFactory
    {
        private static ILogger _logger;

        public static ILogger GetLogger()
        {
            if (_logger == null)
            {
                if (PreSettings.LogPaymentFormErrors)
                {
                    _logger = new ActiveFiscalPrinterLogger();
                }
                else
                {
                    _logger = new DummyLogger();
                }
            }

            return _logger;
        }
    }
}
