/*
 * Keeps a list of PrinterSettings and gives each one an ID and an HTTP service port that no other
 * held printer uses. The constructor rejects nulls and numbers any printer without an ID. Add
 * replaces an entry whose PrinterSettings.Equals matches, asks Config for a usable port and steps
 * upward past ports already held. Update removes the entries matching by Equals and by ID before
 * calling Add, and DeepCopy rebuilds the collection through the constructor from copied settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROREX.Fiskalizator.Common
{
    public class Printers : IEnumerable<PrinterSettings>, IDeepCopyable<Printers>
    {
        private readonly List<PrinterSettings> _printers;
        
        public void SaveOnConfig()
        {
            // Stores this instance itself, so later Add or Delete calls on it are visible through
            // Config.
            Config.PrintersSettings = this;
        }

        public static Printers Empty
        {
            // Each read builds a new empty collection, so callers may modify it without affecting
            // one another.
            get { return new Printers(Enumerable.Empty<PrinterSettings>()); }
        }

        public Printers(PrinterSettings printer) 
            : this(new[] {printer})
        {}

        public Printers(IEnumerable<PrinterSettings> printers)
        { 
            if (printers == null)
            {
                throw new ArgumentNullException("printers");
            }

            if (printers.Any(p => p == null))
            {
                // The message lists every entry with its index, and the null ones show as blank.
                var nullPrinters = String.Join(", ", printers.Select((p, idx) => String.Format("{0}# {1}", idx, p)).ToArray());
                throw new NullReferenceException("One or more PrinterSettings objects were null. " + nullPrinters);
            }

            this._printers = printers.ToList();

            // IDs are assigned in list order and each lookup sees IDs given earlier, e.g. IDs "2",
            // none, none become "2", "3", "4". The PrinterSettings objects passed in are changed
            // themselves.
            for(int i = 0; i < this._printers.Count(); i++)
            {
                if (_printers.ElementAt(i).NoID)
                {
                    _printers.ElementAt(i).PrinterID = GetAvailableID();
                }
            }
        }

        

        /// <summary>
        /// Only IDs made entirely of digits count, e.g. "0", "3" and "A" yield "4", and with no
        /// numeric IDs the result is "0".
        /// </summary>
        private string GetAvailableID()
        {
            var ids = this._printers.Where(p => p.HasID && p.PrinterID.All(c => char.IsNumber(c))).Select(p => int.Parse(p.PrinterID));
            return (ids.Any() ? ids.Max() + 1 : 0) .ToString();
            
        }

        public bool ContainsAnotherByConnection(PrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            // Finds a held entry that matches by Equals but carries a different PrinterID, such as
            // another printer set up on the same connection.
            var ret = this._printers.Any(p => p.PrinterID != printer.PrinterID && p.Equals(printer));
            return ret;
        }

        public bool ContainsByConnetion(PrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            var ret = this._printers.Any(p => p.Equals(printer));
            return ret;
        }

     
        public bool ContainsByID(PrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            // A printer without an ID never matches, so it always counts as absent.
            if (printer.NoID)
            {
                return false;
            }
            var ret = this._printers.Any(p => p.PrinterID == printer.PrinterID);
            return ret;
        }


        public void Add(PrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            // Adding on a connection that is already in use replaces the old entry on that
            // connection.
            if (this.ContainsByConnetion(printer))
            {
                this._printers.Remove(this._printers.First(p => p.Equals(printer)));
            }
            
            if (printer.NoID)
            {
                printer.PrinterID = this.GetAvailableID();
            }
            // A missing port starts the search at 0 before Config checks or picks one.
            printer.HTTPServicePort = printer.HTTPServicePort ?? 0;
            printer.HTTPServicePort = Config.CheckOrFindAvailablePrinterPort(printer.PrinterID, printer.HTTPServicePort);
            
            // The entry replaced above is already removed, so its port can be reused, while e.g. a
            // port 8000 held by another entry moves the new printer on to 8001 and Config checks
            // again.
            while (_printers.Where(x => x.HTTPServicePort == printer.HTTPServicePort).Any())
            {
                printer.HTTPServicePort = printer.HTTPServicePort + 1;
                printer.HTTPServicePort = Config.CheckOrFindAvailablePrinterPort(printer.PrinterID, printer.HTTPServicePort);
            }
            _printers.Add(printer);
        }

        
        
        public void Update(PrinterSettings newSettings)
        {
            if (this.ContainsByConnetion(newSettings))
            {
                // Both removals go through Delete, which matches by ID, so the entry removed is
                // the one holding the matching entry's ID.
                this.Delete(this._printers.First(p => p.Equals(newSettings)));
            }
            if (this.ContainsByID(newSettings))
            {
                this.Delete(newSettings);
            }
            this.Add(newSettings);
        }

        public void Delete(PrinterSettings printer)
        {
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }
            if (printer.NoID)
            {
                return;
            }
            // A printer with an ID must be held, because First throws InvalidOperationException
            // when no entry has that ID.
            this._printers.Remove(this._printers.First(p => p.PrinterID == printer.PrinterID));
    
        }

        public PrinterSettings FetchByPort(int port)
        {
            // Only printers with the listener on are matched, so a stored port on a printer whose
            // listener is off is ignored.
            return this.FirstOrDefault(printer => printer.ListenerOn && printer.HTTPServicePort == port);
        }
        public PrinterSettings FetchByName(string name)
        {
            return this.FirstOrDefault(printer => printer.FiscalPrinterModel == name);
        }

        public List<string> GetNameList()
        {
            List<string> list = new List<string>();
            foreach (PrinterSettings p in this)
            {
                list.Add(p.FiscalPrinterModel);
            }

            return list;
        }

        public PrinterSettings FetchByCOMPort(string portCOM)
        {
            // Entries whose COM port is not configured are skipped even when the port string
            // matches.
            return this.FirstOrDefault(printer => printer.COMPortConfigured && printer.FiscalPrinterPort == portCOM);
        }

        public IEnumerable<int> GetActivePorts()
        {
            // The query is lazy, so it reflects the list at the time it is enumerated, not when
            // this method was called.
            var result = this._printers.Where(printer => printer.ListenerOn && printer.HTTPServicePort.HasValue).Select(printer => printer.HTTPServicePort.Value);
            return result;
        }

        public bool AnyListeners()
        {
            return this._printers.Any(printer => printer.ListenerOn);
        }

        public IEnumerator<PrinterSettings> GetEnumerator()
        {
            return this._printers.AsEnumerable().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._printers.AsEnumerable().GetEnumerator();
        }

        public Printers DeepCopy()
        {
           // Copies already carrying IDs keep them, and only copies without an ID get one from the
           // constructor.
           var copiedPrinters = new Printers(this._printers.Select(p => p.DeepCopy()));
           return copiedPrinters;
        }
    }
}
