/*
 * Builds a sorted list of PrinterRowView rows for the configured or supplied printers, optionally
 * keeping only one connection type. Each CreateDataSource overload builds a private instance,
 * which rejects null inputs, and calls the matching ToRows. Rows are ordered by the numeric value
 * of PrinterID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROREX.Fiskalizator.Common;

namespace FENROREX.Fiskalizator
{
    public class PrintersDataSource
    {
        private Common.Printers _printers;
        private string _httpService;

        // vytvorenie instancie
        public static IList<PrinterRowView> CreateDataSource()
        {
            return CreateDataSource(Common.Config.PrintersSettings, Common.Config.HTTPServiceIP);
        }

        public static IList<PrinterRowView> CreateDataSource(Common.Printers printers, string httpService)
        {
            PrintersDataSource printersDataSource = new PrintersDataSource(printers, httpService);
            return printersDataSource.ToRows();
        }

        /// <summary>
        /// Same as the overload above, but only printers whose PrinterConnectionType equals the
        /// argument are returned.
        /// </summary>
        public static IList<PrinterRowView> CreateDataSource(Common.Printers printers, string httpService, PrinterConnectionTypes printerConnectionType)
        {
            PrintersDataSource printersDataSource = new PrintersDataSource(printers, httpService);
            return printersDataSource.ToRows(printerConnectionType);
        }

        private PrintersDataSource(Common.Printers printers, string httpService)
        {
            if (printers == null)
            {
                throw new ArgumentNullException("editedPrinters");
            }
            if (httpService == null) throw new ArgumentNullException("httpService");
            _printers = printers;
            _httpService = httpService;
        }

        // transformovanie "trocha" zloziteho objektu do stratovateho tvaru
        private IList<PrinterRowView> ToRows()
        {
            // IDs are compared as integers, so "2" sorts before "10". Printers without an ID get
            // int.MaxValue and sort last, and LINQ's stable ordering keeps their input order.
            // ToList runs the query at once, so a PrinterID that int.Parse rejects throws here.
            return (from p in _printers
                    orderby p.HasID ? int.Parse(p.PrinterID) : int.MaxValue
                    select new PrinterRowView(p, _httpService)).ToList();
        }

        private IList<PrinterRowView> ToRows(PrinterConnectionTypes printerConnectionType)
        {
            // The filter runs before the sort, so when nothing matches the connection type an
            // empty list is returned.
            return (from p in _printers
                    where p.PrinterConnectionType == printerConnectionType
                    orderby p.HasID ? int.Parse(p.PrinterID) : int.MaxValue
                    select new PrinterRowView(p, _httpService)).ToList();
        }

    }
}
