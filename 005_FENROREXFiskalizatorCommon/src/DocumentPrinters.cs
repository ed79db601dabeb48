/*
 * Keeps a list of document printer settings and enforces two rules as printers arrive. Each entry
 * gets a numeric ID if it has none, and each added entry gets a listener port that no other entry
 * in the list uses. Update and Delete match entries by PrinterID, and duplicates are replaced by
 * PrinterName; Update is composed of Delete and Add. Enumeration and the port queries expose the
 * current list, and SaveOnConfig hands the whole collection to Config.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROREX.Fiskalizator.Common
{
    public class DocumentPrinters : IEnumerable<DocumentPrinterSettings>, IDeepCopyable<DocumentPrinters>
    {
        private readonly List<DocumentPrinterSettings> _printers;

        /// <summary>
        /// Builds a new, separate instance on every read, so adding to it never affects another
        /// caller.
        /// </summary>
        public static DocumentPrinters Empty
        {
            get
            {
                return new DocumentPrinters(Enumerable.Empty<DocumentPrinterSettings>());
            }
        }

        public DocumentPrinters DeepCopy()
        {
            // Each entry is copied with DeepCopy; the copies already have IDs, so the constructor
            // assigns none.
            DocumentPrinters result = new DocumentPrinters(_printers.Select(p => p.DeepCopy()));
            return result;
        }

        public DocumentPrinters(DocumentPrinterSettings printer) : this(new []{ printer }) { }
        public DocumentPrinters(IEnumerable<DocumentPrinterSettings> printers)
        {
            if (printers == null)
            {
                throw new ArgumentNullException("printers");
            }
            else if (printers.Any(p => p == null))
            {
                string exceptionAdditionalMessage = string.Join(", ", printers.Select((p, idx) => string.Format("{0}# {1}", idx, p)).ToArray());
                throw new NullReferenceException("One or more DocumentPrinterSettings objects were null. " + exceptionAdditionalMessage);
            }

            // ToList makes a new list but keeps the same objects, so IDs assigned below are
            // written onto the caller's settings. IDs are assigned in list order, and each call
            // sees the ones before it: three entries without IDs get 0, 1 and 2.
            _printers = printers.ToList();
            for (int i = 0; i < _printers.Count(); i++)
            {
                if (_printers.ElementAt(i).NoID)
                    _printers.ElementAt(i).PrinterID = GetAvailableID();
            }
        }

        public IEnumerator<DocumentPrinterSettings> GetEnumerator()
        {
            return _printers.AsEnumerable().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _printers.AsEnumerable().GetEnumerator();
        }

        /// <summary>
        /// Takes the largest all-digit ID and adds one, or returns "0" if there is none. For
        /// example, IDs "0", "2" and "abc" give "3"; missing and non-numeric IDs are ignored.
        /// </summary>
        private string GetAvailableID()
        {
            IEnumerable<int> ids = _printers.Where(p => p.HasID && p.PrinterID.All(c => Char.IsNumber(c))).Select(p => int.Parse(p.PrinterID));
            return (ids.Any() ? ids.Max() + 1 : 0).ToString();
        }

        public bool ContainsAnotherByPrinterName(DocumentPrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }

            // A printer with the same name under a different ID counts; the entry carrying this
            // printer's own ID does not.
            bool result = _printers.Any(p => p.PrinterID != printer.PrinterID && p.PrinterName == printer.PrinterName);
            return result;
        }

        public bool ContainsByID(DocumentPrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            else if (printer.NoID)
            {
                return false;
            }

            bool result = _printers.Any(p => p.PrinterID == printer.PrinterID);
            return result;
        }

        public void Add(DocumentPrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }

            // A different entry with the same name is replaced by the one being added; First
            // removes the earliest entry with that name.
            if (ContainsAnotherByPrinterName(printer))
            {
                _printers.Remove(_printers.First(p => p.PrinterName == printer.PrinterName));
            }

            if (printer.NoID)
            {
                printer.PrinterID = GetAvailableID();
            }

            // A null port becomes 0 before Config checks it.
            printer.SOAPServicePort = printer.SOAPServicePort ?? 0;

            printer.SOAPServicePort = Config.CheckOrFindAvailableDocumentPrinterPort(printer.PrinterID, printer.SOAPServicePort);
            // The printer isn't in the list yet, so it can't clash with itself; each clash moves
            // to the next number and passes it through Config again. Example, if Config returns
            // ports unchanged: with entries on 5000 and 5001, a new printer resolved to 5000 moves
            // to 5001 and then to 5002.
            while (_printers.Where(x => x.SOAPServicePort == printer.SOAPServicePort).Any())
            {
                printer.SOAPServicePort = printer.SOAPServicePort + 1;
                printer.SOAPServicePort = Config.CheckOrFindAvailableDocumentPrinterPort(printer.PrinterID, printer.SOAPServicePort);
            }

            _printers.Add(printer);
        }

        /// <summary>
        /// The entry with the same ID is removed before Add because Add only replaces by name, not
        /// by ID. The settings may come back from Add with a different port.
        /// </summary>
        public void Update(DocumentPrinterSettings newSettings)
        {
            if (ContainsAnotherByPrinterName(newSettings))
            {
                Delete(_printers.First(p => p.PrinterName == newSettings.PrinterName));
            }

            if (ContainsByID(newSettings))
            {
                Delete(newSettings);
            }

            Add(newSettings);
        }

        /// <summary>
        /// An entry with the same ID must exist, because First throws otherwise; settings without
        /// an ID are ignored.
        /// </summary>
        public void Delete(DocumentPrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            else if (printer.NoID)
            {
                //no item to delete, do nothing
            }
            else
                _printers.Remove(_printers.First(p => p.PrinterID == printer.PrinterID));
        }

        public DocumentPrinterSettings FetchByPort(int port)
        {
            return this.FirstOrDefault(printer => printer.SOAPListenerOn && printer.SOAPServicePort == port);
        }

        /// <summary>
        /// The query is lazy, so it reflects the list when it is enumerated, not when this method
        /// is called.
        /// </summary>
        public IEnumerable<int> GetActivePorts()
        {
            IEnumerable<int> result = _printers.Where(printer => printer.SOAPListenerOn && printer.SOAPServicePort.HasValue)
                                .Select(printer => printer.SOAPServicePort.Value);
            return result;
        }

        public bool AnyListeners()
        {
            bool result = _printers.Any(printer => printer.SOAPListenerOn);
            return result;
        }

        public void SaveOnConfig()
        {
            Common.Config.DocumentPrintersSettings = this;
        }
    }
}
