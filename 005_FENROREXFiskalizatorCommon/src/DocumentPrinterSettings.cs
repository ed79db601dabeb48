/*
 * Holds one document printer's configuration as strings in a dictionary keyed by the StringValue
 * names of DocumentPrinterSettingsTypes. Typed properties convert to and from those strings and
 * are serialized to XML under the same names. CreateNew seeds a key for every enum member and
 * applies defaults. DeepCopy clones the dictionary so copies don't share it, and UpdateValue
 * writes a raw string by enum key. PrinterID lives outside the dictionary, and equality and
 * hashing use only PrinterName.
 */
using AACE.DataTableParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace FENROREX.Fiskalizator.Common
{
    public class DocumentPrinterSettings : IDeepCopyable<DocumentPrinterSettings>, IPrinterSettings
    {
        /// <summary>
        /// Most properties read through the indexer, so their key must already be present;
        /// CreateNew and DeepCopy provide that. PanelEnable and PrinterPanelName instead add a
        /// missing key as an empty string on read.
        /// </summary>
        private Dictionary<string, string> settings = new Dictionary<string, string>();
        /// <summary>
        /// Each member's StringValue attribute is the dictionary key used for it. CreateNew
        /// enumerates every member, so a member added here gets a key in new instances without
        /// further changes.
        /// </summary>
        public enum DocumentPrinterSettingsTypes
        {
            [Utils.StringValue("PrinterName")]
            PrinterName = 0,
            [Utils.StringValue("PrinterPanelName")]
            PrinterPanelName,
            [Utils.StringValue("PDFReader")]
            PDFReader,
            [Utils.StringValue("PDFReaderPath")]
            PDFReaderPath,
            [Utils.StringValue("SOAPServicePort")]
            SOAPServicePort,
            [Utils.StringValue("FiscalPrinterPort")]
            FiscalPrinterPort,
            [Utils.StringValue("FiscalPrinterModel")]
            FiscalPrinterModel,
            [Utils.StringValue("FiscalPrinterProducer")]
            FiscalPrinterProducer,
            [Utils.StringValue("SOAPListenerOn")]
            SOAPListenerOn,
            [Utils.StringValue("PanelEnable")]
            PanelEnable
        }

        private DocumentPrinterSettings()
        {
        }
        /// <summary>
        /// Keeps the given dictionary itself rather than a copy; DeepCopy passes it a freshly built
        /// one.
        /// </summary>
        private DocumentPrinterSettings(Dictionary<string, string> settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.settings = settings;
        }

        [XmlElement("id")]
        public string PrinterID { get; set; }
        [XmlIgnore]
        public bool NoID
        {
            get
            {
                return String.IsNullOrEmpty(PrinterID);
            }
        }
        [XmlIgnore]
        public bool ListenerOn
        {
            get
            {
                return SOAPListenerOn;
            }
        }
        [XmlIgnore]
        public int? ServicePort
        {
            get
            {
                return SOAPServicePort;
            }
        }
        [XmlIgnore]
        public bool HasID
        {
            get
            {
                return !NoID;
            }
        }

        [XmlElement("PrinterName")]
        [Description("NazwaDrukarkiDokumentow")]
        public string PrinterName
        {
            get { return settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.PrinterName)]; }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.PrinterName)] = value; }
        }
        [XmlElement("PanelEnable")]
        [Description("DostepnaDlaWydrukowWPanelu")]
        public bool PanelEnable
        {
            // The setter stores Convert.ToString(bool), which is "True" or "False", so the value
            // is lower-cased before comparing; an empty or any other value reads as false.
            get { return GetAndAddIfNotExists(DocumentPrinterSettingsTypes.PanelEnable).ToLower() == "true" ? true : false; }
            set { SetAndAddIfNotExists(DocumentPrinterSettingsTypes.PanelEnable, Convert.ToString(value)); }
        }
        [XmlElement("PrinterPanelName")]
        [Description("NazwaDrukarkiWPanelu")]
        public string PrinterPanelName
        {
            get { return GetAndAddIfNotExists(DocumentPrinterSettingsTypes.PrinterPanelName); }
            set { SetAndAddIfNotExists(DocumentPrinterSettingsTypes.PrinterPanelName, value); }
        }
        [XmlElement("PDFReader")]
        [Description("PdfReader")]
        public string PDFReader
        {
            get { return settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.PDFReader)]; }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.PDFReader)] = value; }
        }
        [XmlElement("PDFReaderPath")]
        [Description("SciezkaDoReadera")]
        public string PDFReaderPath
        {
            get { return settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.PDFReaderPath)]; }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.PDFReaderPath)] = value; }
        }
        public PrinterServer.ReaderType PDFReaderType
        {
            get
            {
                // Enum.Parse needs PDFReader to hold the name or number of a ReaderType member,
                // matched case-sensitively.
                return (PrinterServer.ReaderType)Enum.Parse(typeof(PrinterServer.ReaderType), PDFReader);
            }
        }
        [XmlElement("SOAPServicePort")]
        public int? SOAPServicePort
        {
            get
            {
                int i;
                // An empty or non-numeric value reads as null. The setter writes null as an empty
                // string and 8080 as "8080", so a round trip keeps the value.
                return int.TryParse(settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.SOAPServicePort)], out i) ? i : default(int?);
            }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.SOAPServicePort)] = Convert.ToString(value); }
        }
        [XmlElement("FiscalPrinterPort")]
        public string FiscalPrinterPort
        {
            get { return settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.FiscalPrinterPort)]; }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.FiscalPrinterPort)] = value; }
        }
        [XmlElement("FiscalPrinterModel")]
        public string FiscalPrinterModel
        {
            get { return settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.FiscalPrinterModel)]; }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.FiscalPrinterModel)] = value; }
        }
        [XmlElement("FiscalPrinterProducer")]
        public string FiscalPrinterProducer
        {
            get { return settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.FiscalPrinterProducer)]; }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.FiscalPrinterProducer)] = value; }
        }
        [XmlElement("SOAPListenerOn")]
        public bool SOAPListenerOn
        {
            // Parsed with Convert.ToBoolean, which matches the "True"/"False" text the setter
            // writes; CreateNew stores true.
            get { return Convert.ToBoolean(settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.SOAPListenerOn)]); }
            set { settings[Utils.GetStringValue(DocumentPrinterSettingsTypes.SOAPListenerOn)] = Convert.ToString(value); }
        }
        [XmlIgnore]
        public bool FiscalPrinterPortConfigured
        {
            get
            {
                return !string.IsNullOrEmpty(FiscalPrinterPort);
            }
        }

        public DocumentPrinterSettings DeepCopy()
        {
            // ToDictionary builds a new dictionary, so edits to the copy don't reach this
            // instance. PrinterID is copied separately because it is not kept in the dictionary.
            DocumentPrinterSettings result = new DocumentPrinterSettings(
                                                 settings.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
                                             ) { PrinterID = this.PrinterID };
            return result;
        }

        public static DocumentPrinterSettings CreateNew()
        {
            DocumentPrinterSettings result = new DocumentPrinterSettings();
            // Every key starts as an empty string, which SOAPServicePort reads as null and NoID
            // treats as a missing ID.
            result.settings = Enum.GetValues(typeof(DocumentPrinterSettingsTypes))
                                .Cast<DocumentPrinterSettingsTypes>()
                                .Select(type => Utils.GetStringValue(type))
                                .ToDictionary(str => str, str => string.Empty);
            result.SOAPListenerOn = true;
            result.PanelEnable = true;
            // Runs with a null PrinterID and a null port, since neither has been set yet; whatever
            // Config returns becomes the stored port.
            result.SOAPServicePort = Config.CheckOrFindAvailableDocumentPrinterPort(result.PrinterID, result.SOAPServicePort);
            return result;
        }

        /// <summary>
        /// Returns this so calls can be chained, as in CreateNew().UpdateValue(a, x).UpdateValue(b,
        /// y).
        /// </summary>
        public DocumentPrinterSettings UpdateValue(DocumentPrinterSettingsTypes type, string value)
        {
            string key = Utils.GetStringValue(type);
            settings.Set(key, value);
            return this;
        }

        private void SetAndAddIfNotExists(DocumentPrinterSettingsTypes type, string value)
        {
            string key = Utils.GetStringValue(type);
            settings.Set(key, value);
        }
        /// <summary>
        /// Unlike the direct indexer reads, this inserts an empty value for a missing key, so even
        /// a read can change the dictionary.
        /// </summary>
        private string GetAndAddIfNotExists(DocumentPrinterSettingsTypes type)
        {
            string key = Utils.GetStringValue(type);
            if (!settings.ContainsKey(key))
                settings.Add(key, String.Empty);

            return settings[key];
        }
        public override int GetHashCode()
        {
            // Hashes only PrinterName, which matches Equals below; PrinterName must not be null
            // when this runs.
            int result = this.PrinterName.GetHashCode();
            return result;
        }
        public override bool Equals(object obj)
        {
            bool result;
            // The as-cast rejects null and any other type. The next branch is a reference check
            // made before comparing names.
            if (obj as DocumentPrinterSettings == null)
            {
                result = false;
            }
            else if (this == obj)
            {
                result = true;
            }
            else
            {
                // Equality is decided by the name, the same value the hash is built from.
                result = PrinterName == ((DocumentPrinterSettings)obj).PrinterName;
            }
            return result;
        }
    }
}
