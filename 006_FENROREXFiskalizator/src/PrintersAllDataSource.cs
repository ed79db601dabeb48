/*
 * Builds the flat list of row views that shows every configured printer. The static
 * CreateDataSource either reads the printer collections and HTTP service address from
 * Common.Config or takes them as arguments. It then builds a private instance, which checks its
 * inputs, and calls ToRows once. The result lists ordinary printers first, then document printers,
 * each group sorted by PrinterPanelName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROREX.Fiskalizator.Common;

namespace FENROREX.Fiskalizator
{
    public class PrintersAllDataSource
    {
        private Common.Printers _printers;
        private Common.DocumentPrinters _documentPrinters;
        private string _httpService;

        // vytvorenie instancie
        public static IList<PrinterAllRowView> CreateDataSource()
        {
            return CreateDataSource(Common.Config.PrintersSettings, Common.Config.DocumentPrintersSettings, Common.Config.HTTPServiceIP);
        }

        public static IList<PrinterAllRowView> CreateDataSource(Common.Printers printers, Common.DocumentPrinters documentPrinters, string httpService)
        {
            PrintersAllDataSource printersDataSource = new PrintersAllDataSource(printers, documentPrinters, httpService);
            return printersDataSource.ToRows();
        }


        private PrintersAllDataSource(Common.Printers printers, Common.DocumentPrinters documentPrinters, string httpService)
        {
            // Both collections are required, and either one being null raises the same exception.
            // An empty collection is accepted and simply adds no rows.
            if (printers == null || documentPrinters == null)
            {
                throw new ArgumentNullException("editedPrinters");
            }
            if (httpService == null) throw new ArgumentNullException("httpService");
            _printers = printers;
            _documentPrinters = documentPrinters;
            _httpService = httpService;
        }

        // transformovanie "trocha" zloziteho objektu do stratovateho tvaru
        private IList<PrinterAllRowView> ToRows()
        {
            // Both queries are deferred, so they are only sorted and projected when AddRange
            // enumerates them.
            IEnumerable<PrinterAllRowView> printers = from p in _printers orderby p.PrinterPanelName select new PrinterAllRowView(p, _httpService);
            IEnumerable<PrinterAllRowView> documentPrinters = from p in _documentPrinters orderby p.PrinterPanelName select new PrinterAllRowView(p, _httpService);

            List<PrinterAllRowView> allPrinters = new List<PrinterAllRowView>();
            allPrinters.AddRange(printers);
            // When ApplicationType.IsWfirma is set, document printers are left out and the
            // document-printer query is never run.
            if(!ApplicationType.IsWfirma) allPrinters.AddRange(documentPrinters);

            return allPrinters;
        }
    }
}
