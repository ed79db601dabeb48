/*
 * Loads a list of printer models from an XML file with XmlSerializer, once per instance, and
 * exposes the models, the distinct producers and a per-producer filter. It can also save the
 * current models back to a file. The static Instance creates a shared object under a lock and
 * triggers loading from Config.DefaultPrintersFile on each access.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace FENROREX.Fiskalizator.Common.FiscalPrinters.helpers
{
    public class PrintersInfoProvider
    {
        private static PrintersInfoProvider _instance;
        private static readonly object _padlock = new object();
        /// <summary>
        /// Set only after a successful deserialize. A failed load leaves it false, so the next Load
        /// call tries again.
        /// </summary>
        private bool _fileLoaded = false;

        public PrintersInfoProvider()
        {
            Models = new List<PrinterModel>();
            Producers = new List<string>();
        }

        /// <summary>
        /// Load runs outside the lock on every access, but it returns at once once a file has been
        /// loaded.
        /// </summary>
        public static PrintersInfoProvider Instance
        {
            get
            {
                lock (_padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new PrintersInfoProvider();
                    }                    
                }
                _instance.Load();
                return _instance;
            }
        }

        public List<PrinterModel> Models { get; private set; }

        public List<string> Producers { get; private set; }

        public void Load()
        {
            Load(Config.DefaultPrintersFile);
        }

        public void Load(string file)
        {
            // After one successful load, later calls return here, even when they name a different
            // file.
            if (_fileLoaded) return;
            var serializer = new XmlSerializer(typeof(List<PrinterModel>));
            using (var fs = new FileStream(file, FileMode.Open))
            using (XmlReader reader = new XmlTextReader(fs) { XmlResolver = null })
            {
                Models = (List<PrinterModel>)serializer.Deserialize(reader);
                // Distinct keeps producers in the order they first appear in the model list.
                Producers = Models.Select(model => model.Producer).Distinct().ToList();
                _fileLoaded = true;
            }
        }

        public void Save()
        {
            Save(Config.DefaultPrintersFile);
        }

        /// <summary>
        /// Writes the in-memory Models, replacing the file's content if the file exists.
        /// </summary>
        public void Save(string file)
        {
            var serializer = new XmlSerializer(typeof(List<PrinterModel>));
            using (TextWriter writer = new StreamWriter(file))
            {
                serializer.Serialize(writer, Models);
            }
        }

        public IList<PrinterModel> ModelsByProducer(string producer)
        {
            return Models.Where(model => model.Producer == producer).ToList();
        }
    }
}
