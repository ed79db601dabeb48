/*
 * Prints the courier labels generated for an order. Print first fetches the labels for the order's
 * Sn through ApiCourierHelper as a DocumentsPrinters batch. It then sends that batch to a printer
 * chosen from the order's AlternativePrint value or the courier printer port given at
 * construction.
 */
using System;
using AACE.Localization;
using FENROREX.Fiskalizator.Common.Api.CourierDocuments;
using FENROREX.Fiskalizator.Common.Service;
using Newtonsoft.Json.Linq;
using Order = FENROREX.Fiskalizator.Common.Order;
using EventLogger;
using FENROREX.Fiskalizator.Common.Api;
using AACE;

namespace FENROREX.Fiskalizator.Common
{
    public class CourierDocuments
    {
        private readonly int _courierPrinterPort;
        private readonly Order _order;
        private readonly int _idPrinter;
        private DocumentsPrinters _results;

        public CourierDocuments(Order order, int courierPrinterPort, int idPrinter)
        {
            _order = order;
            _courierPrinterPort = courierPrinterPort;
            _idPrinter = idPrinter;
        }


        public ErrorCode Print()
        {
            _results = new ApiCourierHelper().GetCourierLabels(_order.Sn);

            if (!_results.IsAny())
            {
                return
                    new ErrorCode(200, "NieMoznaWydrukowacEtykietDlaKurieraWZamowieniuNieZostalyWygenerowaneZadneEtykietyDlaKuriera".TranslateKey());
            }
            else if (_results.format == "A4" && Convert.ToInt32(_order.AlternativePrint) > 0)
            {
                return _results.Print(Convert.ToInt32(_order.AlternativePrint), _idPrinter);
            }
            else
            {
                return _results.Print(_courierPrinterPort, _idPrinter);
            }
        }
    }
}
