/*
 * Sends a receipt's payment form to a Thermal printer control. It converts the receipt's
 * PaymentType with ThermalPaymentForms, logs the conversion, and calls THLAddFormPlat. A second
 * overload reports success or failure to a caller-supplied logger instead of returning the code.
 */
using AxTHERMALLIBLib;
using System;
using System.Globalization;
using AACE.Localization;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters.helpers
{
    public class ThermalAPIWrapper
    {
        private readonly ThermalPaymentForms _paymentForms;
        private readonly AxThermalLib _printer;

        private ThermalAPIWrapper(AxThermalLib printer, PaymentType onDeliveryPayment)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            _printer = printer;
            _paymentForms = new ThermalPaymentForms(onDeliveryPayment);
        }

        /// <summary>
        /// Construction goes through this factory. The printer must be non-null.
        /// </summary>
        public static ThermalAPIWrapper Create(AxThermalLib printer, PaymentType onDeliveryPayment)
        {
            return new ThermalAPIWrapper(printer, onDeliveryPayment);
        }

        public int AddPaymentForm(Receipt receipt)
        {
            if (receipt == null)
            {
                throw new ArgumentNullException("receipt");
            }

            const string instruction = "Thermal";

            // The code is narrowed to short for the control call. ThermalPaymentForms only
            // produces values from 1 to 4.
            short payment = (short)_paymentForms.ToInt(receipt.PaymentType);
            string name = _paymentForms.ToPaymentName(receipt.PaymentType);
            // The invariant culture keeps the amount format independent of the machine's regional
            // settings.
            string total = receipt.TotalPaid.ToString(CultureInfo.InvariantCulture);

            var logger = PaymentFormErrorsLoggerFactory.GetLogger();
            logger.LogFormat(instruction + "FormaPlatnosciXSkonwertowanaDoZestawuNastepujacychParametrowKodXNazwaXKwotaX".TranslateKey(), receipt.PaymentType, payment, name, total);

            // The overload below treats a return of 0 as success and any other value as an error
            // code.
            int result = _printer.THLAddFormPlat(payment, name, total);

            return result;
        }

        /// <summary>
        /// Exceptions are caught and logged, not rethrown, so callers learn of a failure only
        /// through the logger.
        /// </summary>
        public void AddPaymentForm(Receipt receipt, ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            try
            {
                var errorCode = AddPaymentForm(receipt);

                if (errorCode == 0)
                {
                    logger.LogInfo(string.Format("UstawienieFormyPlatnosciXPowiodloSie".TranslateKey(), receipt.PaymentType));
                }
                else
                {
                    // The appended ":{1}" placeholder receives the printer's error code.
                    logger.LogError(string.Format("UstawienieFormyPlatnosciXPowiodloSie".TranslateKey() + "KodBledu".TranslateKey() + ":{1}", receipt.PaymentType, errorCode));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(string.Format("UstawienieFormyPlatnosciXPowiodloSie".TranslateKey() + "Wyjatek".TranslateKey() + " {1}", receipt.PaymentType, ex.FullMessage()));
            }
        }
    }
}
