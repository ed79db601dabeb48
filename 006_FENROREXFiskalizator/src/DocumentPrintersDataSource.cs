/*
 * Turns a DocumentPrinters collection into a list of DocumentPrinterRowView rows for grid binding,
 * and builds the ID-to-name choices for picking a printer. The constructor is private, so the
 * static CreateDataSource methods are the only way to get rows; the parameterless one reads the
 * printers and HTTP service address from Config.
 */
using System;
using System.Collections.Generic;
using FENROREX.Fiskalizator.Common;
using AACE.Localization;
using System.Linq;

namespace FENROREX.Fiskalizator
{
    public class DocumentPrintersDataSource
    {
        private DocumentPrinters _printers;
        private string _httpService;

        public static IList<DocumentPrinterRowView> CreateDataSource()
        {
            return DocumentPrintersDataSource.CreateDataSource(Config.DocumentPrintersSettings, Config.HTTPServiceIP);
        }

        public static IList<DocumentPrinterRowView> CreateDataSource(DocumentPrinters printers, string httpService)
        {
            var dataSource = new DocumentPrintersDataSource(printers, httpService);
            return dataSource.ToRows();
        }

        public static Dictionary<string, string> CreatePrintersDataSource()
        {
            // The "-1" key holds the translated not-chosen entry and is added first;
            // Dictionary.Add throws ArgumentException if a printer later has ID "-1" or if two
            // printers share an ID.
            var printersDic = new Dictionary<string, string>
            {
                { "-1", "NieWybranoG".TranslateKey() }
            };

            // Only printers with COMPortConfigured set are offered, in the order
            // PrintersDataSource returns them.
            PrintersDataSource.CreateDataSource()
                        .Where(p => p.COMPortConfigured)
                        .ToList()
                        .ForEach(p => printersDic.Add(p.PrinterID, p.DisplayName));

            return printersDic;
        }

        private DocumentPrintersDataSource(DocumentPrinters printers, string httpService)
        {
            if (printers == null)
            {
                throw new ArgumentNullException("editedPrinters");
            }
            if (httpService == null)
            {
                throw new ArgumentNullException("httpService");
            }

            this._printers = printers;
            this._httpService = httpService;
        }

        private IList<DocumentPrinterRowView> ToRows()
        {
            // Sorts by ID as an integer, so "2" comes before "10", and printers without an ID go
            // last through int.MaxValue; int.Parse throws FormatException for an ID that is not a
            // number.
            return this._printers
            .OrderBy(p => p.HasID ? int.Parse(p.PrinterID) : int.MaxValue)
            .Select(p => new DocumentPrinterRowView(p, this._httpService))
            .ToList();
        }
    }

}
