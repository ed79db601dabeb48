using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using EventLogger;
using FENROREX.Fiskalizator.Common.PrinterServer;

namespace FENROREX.Fiskalizator.Common
{
    /// <summary>
    /// The program's settings. Program values live in one XML file of &lt;add key value/&gt; entries,
    /// fiscal and document printers in one file each; every root carries the ApplicationVersion
    /// that wrote it. Setters of saved values write their file at once.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// The application id of the HTTPS certificate binding.
        /// </summary>
        public const string GUID = "5c0b1b7e-3f0a-4a53-9d6e-2a8f6a1e7c41";

        private const int FirstPrinterPort = 8091;
        private const int FirstDocumentPrinterPort = 8191;

        private static readonly object fileLock = new object();
        private static Dictionary<string, string> values;
        private static Printers printers;
        private static DocumentPrinters documentPrinters;

        public static ApplicationBranch AppBranch { get; set; } = CurrentAppBranch.Branch;

        public static string ApplicationTitle
        {
            get { return AppBranch == ApplicationBranch.CalroTix ? "CalroTix Printer" : "FENROREX Printer"; }
        }

        public static string ApplicationVersion
        {
            get { return typeof(Config).Assembly.GetName().Version.ToString(); }
        }

        public static bool LicenceStatus { get; set; }

        #region Files

        public static string ConfigNameExtNo { get { return "Settings"; } }
        public static string PrintersConfigNameExtNo { get { return "Printers"; } }
        public static string DocumentPrintersConfigNameExtNo { get { return "DocumentPrinters"; } }
        public static string ConfigName { get { return ConfigNameExtNo + ".xml"; } }
        public static string PrintersConfigName { get { return PrintersConfigNameExtNo + ".xml"; } }
        public static string DocumentPrintersConfigName { get { return DocumentPrintersConfigNameExtNo + ".xml"; } }
        public static string ConfigFilePath { get { return Path.Combine(GetCommonAppDataDir(), ConfigName); } }
        public static string PrintersConfigFilePath { get { return Path.Combine(GetCommonAppDataDir(), PrintersConfigName); } }
        public static string DocumentPrintersConfigPath { get { return Path.Combine(GetCommonAppDataDir(), DocumentPrintersConfigName); } }

        /// <summary>
        /// The printer-model catalogue shipped next to the program.
        /// </summary>
        public static string DefaultPrintersFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrinterModels.xml"); }
        }

        /// <summary>
        /// A name for a backup copy that no earlier copy has.
        /// </summary>
        public static string BackupConfigFileName(string nameWithoutExtension)
        {
            return nameWithoutExtension + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xml";
        }

        /// <summary>
        /// The settings folder, made when missing: FISKALIZATOR_DATA_DIR when set, otherwise the
        /// machine-wide data folder on Windows and the user's data folder elsewhere.
        /// </summary>
        public static string GetCommonAppDataDir()
        {
            string dir = Environment.GetEnvironmentVariable("FISKALIZATOR_DATA_DIR");
            if (string.IsNullOrEmpty(dir))
            {
                var root = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? Environment.SpecialFolder.CommonApplicationData
                    : Environment.SpecialFolder.LocalApplicationData;
                dir = Path.Combine(Environment.GetFolderPath(root), "FENROREX", "FENROREX Printer");
            }
            Directory.CreateDirectory(dir);
            return dir;
        }

        #endregion

        #region Load and save

        /// <summary>
        /// Reads the three files; what is missing starts empty and is written. Makes the access key
        /// on first run.
        /// </summary>
        public static void Load()
        {
            lock (fileLock)
            {
                values = File.Exists(ConfigFilePath)
                    ? XDocument.Load(ConfigFilePath).Root.Elements("add").ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"))
                    : new Dictionary<string, string>();
                printers = new Printers(LoadList<PrinterSettings>(PrintersConfigFilePath));
                foreach (var printer in printers.Where(p => p.VatRates == null))
                    printer.VatRates = VatRates.CreateDefault();
                documentPrinters = new DocumentPrinters(LoadList<DocumentPrinterSettings>(DocumentPrintersConfigPath));
            }
            if (string.IsNullOrEmpty(ValidationKey))
                ValidationKey = Guid.NewGuid().ToString("N");
            if (!File.Exists(PrintersConfigFilePath))
                SavePrintersSettings();
            if (!File.Exists(DocumentPrintersConfigPath))
                DocumentPrintersSettings = documentPrinters;
        }

        public static void SaveProgramConfig()
        {
            lock (fileLock)
            {
                var root = new XElement("configuration", new XAttribute("ApplicationVersion", ApplicationVersion),
                    Values.Select(v => new XElement("add", new XAttribute("key", v.Key), new XAttribute("value", v.Value ?? ""))));
                Write(ConfigFilePath, new XDocument(root));
            }
        }

        public static void SavePrintersSettings()
        {
            SaveList(PrintersConfigFilePath, PrintersSettings.ToList());
        }

        private static List<T> LoadList<T>(string path)
        {
            if (!File.Exists(path))
                return new List<T>();
            using (var reader = File.OpenText(path))
            {
                return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(reader);
            }
        }

        private static void SaveList<T>(string path, List<T> list)
        {
            lock (fileLock)
            {
                var document = new XDocument();
                using (var writer = document.CreateWriter())
                {
                    new XmlSerializer(typeof(List<T>)).Serialize(writer, list);
                }
                document.Root.SetAttributeValue("ApplicationVersion", ApplicationVersion);
                Write(path, document);
            }
        }

        /// <summary>
        /// UTF-8 without a byte-order mark, as the restore check reads the files.
        /// </summary>
        private static void Write(string path, XDocument document)
        {
            using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                document.Save(writer);
            }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    Load();
                return values;
            }
        }

        private static string Get(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        private static bool GetBool(string key, bool defaultValue = false)
        {
            return bool.TryParse(Get(key), out bool value) ? value : defaultValue;
        }

        private static void Set(string key, object value)
        {
            Values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            SaveProgramConfig();
        }

        #endregion

        #region Panel and licence

        [Description("AdresSklepu")]
        public static string ShopName { get => Get("ShopName"); set => Set("ShopName", value); }

        [Description("LoginPanelu")]
        public static string PanelLogin { get => Get("PanelLogin"); set => Set("PanelLogin", value); }

        public static string PanelPassword { get => Get("PanelPassword"); set => Set("PanelPassword", value); }

        public static int ClientPanelId
        {
            get => int.TryParse(Get("ClientPanelId"), out int id) ? id : 0;
            set => Set("ClientPanelId", value);
        }

        /// <summary>
        /// The access key the panel sends with every request to this installation.
        /// </summary>
        public static string ValidationKey { get => Get("ValidationKey"); set => Set("ValidationKey", value); }

        public static bool IsKeyValid(string key)
        {
            if (PreSettings.HasPreSettings && PreSettings.IgnoreUniqueKey)
                return true;
            return !string.IsNullOrEmpty(key) && key == ValidationKey;
        }

        public static string LicenceKey { get => Get("LicenceKey"); set => Set("LicenceKey", value); }
        public static string UserId { get => Get("UserId"); set => Set("UserId", value); }
        public static string LastLicenceVerified { get => Get("LastLicenceVerified"); set => Set("LastLicenceVerified", value); }
        public static string LastLicenceVerifiedHash { get => Get("LastLicenceVerifiedHash"); set => Set("LastLicenceVerifiedHash", value); }
        public static string LastGeneratedDeviceId { get => Get("LastGeneratedDeviceId"); set => Set("LastGeneratedDeviceId", value); }

        public static DateTime LastBackupApplicationConfig
        {
            get => DateTime.TryParse(Get("LastBackupApplicationConfig"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date) ? date : DateTime.MinValue;
            set => Set("LastBackupApplicationConfig", value.ToString("o"));
        }

        /// <summary>
        /// Checks the licence or subscription with its service and keeps the result in LicenceStatus.
        /// </summary>
        public static bool CheckLicence()
        {
            try
            {
                LicenceInfo.CheckLicence();
                LicenceStatus = LicenceInfo.IsLicenceOK;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.FullMessage(), Log.PanelEventCodes.LicenceError);
                LicenceStatus = false;
            }
            return LicenceStatus;
        }

        /// <summary>
        /// The shop's data from the panel (client_id among it); null when the panel cannot be asked.
        /// </summary>
        public static GetShopsData.responseType GetShopsData()
        {
            try
            {
                var client = new GetShopsData.getShopsDataPortTypeClient(new AACE.Session.HttpsBinding(),
                    new EndpointAddress("https://" + ShopName + "/edi/api-getshopsdata.php"));
                var request = new GetShopsData.requestType
                {
                    authenticate = new GetShopsData.authenticateType
                    {
                        system_login = PanelLogin,
                        system_key = AACE.Session.GenerateKey(AACE.Session.HashPassword(PanelPassword), PanelHelper.GetCurrentServerTime(ShopName))
                    }
                };
                var response = client.getShopsData(request);
                return response != null && response.errors != null && response.errors.faultCode == 0 ? response : null;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex.FullMessage(), Log.PanelEventCodes.ConnectionError);
                return null;
            }
        }

        #endregion

        #region Printers

        public static Printers PrintersSettings
        {
            get
            {
                if (printers == null)
                    Load();
                return printers;
            }
            set
            {
                printers = value;
                SavePrintersSettings();
            }
        }

        public static DocumentPrinters DocumentPrintersSettings
        {
            get
            {
                if (documentPrinters == null)
                    Load();
                return documentPrinters;
            }
            set
            {
                documentPrinters = value;
                SaveList(DocumentPrintersConfigPath, value.ToList());
            }
        }

        /// <summary>
        /// The VAT mapping of the first fiscal printer, for test prints that name no printer.
        /// </summary>
        public static IList<VatRate> VatRatesCollection
        {
            get
            {
                var first = PrintersSettings.FirstOrDefault(p => p.VatRates != null);
                return first != null ? first.VatRates.Rates : new List<VatRate>();
            }
        }

        /// <summary>
        /// The fiscal printer's HTTP port: the one asked for when no other printer of either kind
        /// holds it and the machine has it free, else the next such port.
        /// </summary>
        public static int? CheckOrFindAvailablePrinterPort(string printerId, int? port)
        {
            return FindPort(port ?? 0, FirstPrinterPort,
                p => PrintersSettings.Any(x => x.HTTPServicePort == p && x.PrinterID == printerId && printerId != null),
                p => PrintersSettings.Any(x => x.HTTPServicePort == p && x.PrinterID != printerId) || DocumentPrintersSettings.Any(x => x.SOAPServicePort == p));
        }

        /// <summary>
        /// The document printer's SOAP port, found by the same rule.
        /// </summary>
        public static int? CheckOrFindAvailableDocumentPrinterPort(string printerId, int? port)
        {
            return FindPort(port ?? 0, FirstDocumentPrinterPort,
                p => DocumentPrintersSettings.Any(x => x.SOAPServicePort == p && x.PrinterID == printerId && printerId != null),
                p => DocumentPrintersSettings.Any(x => x.SOAPServicePort == p && x.PrinterID != printerId) || PrintersSettings.Any(x => x.HTTPServicePort == p));
        }

        private static int FindPort(int port, int firstPort, Func<int, bool> heldBySelf, Func<int, bool> heldByOther)
        {
            int candidate = port > 0 ? port : firstPort;
            while (candidate == PortPrinter || heldByOther(candidate) || (!heldBySelf(candidate) && !IsFreeOnMachine(candidate)))
                candidate++;
            return candidate;
        }

        private static bool IsFreeOnMachine(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        #endregion

        #region Program options

        /// <summary>
        /// The port of the single print server of older versions; 0 when unused.
        /// </summary>
        public static int PortPrinter
        {
            get => int.TryParse(Get("PortPrinter"), out int port) ? port : 0;
            set => Set("PortPrinter", value);
        }

        public static string HTTPServiceIP { get => Get("HTTPServiceIP", "127.0.0.1"); set => Set("HTTPServiceIP", value); }
        public static bool SSL { get => GetBool("SSL"); set => Set("SSL", value); }
        public static string PrinterServerPrinterName { get => Get("PrinterServerPrinterName"); set => Set("PrinterServerPrinterName", value); }

        public static ReaderType PrinterServerReaderType
        {
            get => Enum.TryParse(Get("PrinterServerReaderType"), out ReaderType type) ? type : ReaderType.AUTODETECT;
            set => Set("PrinterServerReaderType", value);
        }

        public static bool PrinterDebug { get => GetBool("PrinterDebug"); set => Set("PrinterDebug", value); }
        public static bool LogPrinterRequest { get => GetBool("LogPrinterRequest"); set => Set("LogPrinterRequest", value); }
        public static bool LogRequests { get => GetBool("LogRequests"); set => Set("LogRequests", value); }
        public static bool ServiceActivated { get => GetBool("ServiceActivated", true); set => Set("ServiceActivated", value); }
        public static string FiscalPrinterModel { get => Get("FiscalPrinterModel"); set => Set("FiscalPrinterModel", value); }
        public static string FiscalPrinterDriver { get => Get("FiscalPrinterDriver"); set => Set("FiscalPrinterDriver", value); }

        #endregion

        #region Receipt helpers

        /// <summary>
        /// The name a receipt line prints: white space collapsed, the panel's product id added once
        /// when items are identified, " -oo" for reverse-charge receipts; the name is cut so that
        /// both fit maxLineLength, and padded to minNameLength.
        /// </summary>
        public static string GetFinalProductName(ReceiptItem item, char forcedVatSymbol, int maxLineLength, bool asZero, bool identifyReceiptItems, int minNameLength = 0)
        {
            string name = Regex.Replace(item.Name ?? "", @"\s+", " ").Trim();
            string suffix = "";
            if (identifyReceiptItems && !string.IsNullOrEmpty(item.PanelId))
            {
                suffix = " (" + item.PanelId + ")";
                if (name.EndsWith(suffix))
                    name = name.Substring(0, name.Length - suffix.Length);
            }
            if (asZero)
                suffix += " -oo";
            if (maxLineLength > 0 && name.Length + suffix.Length > maxLineLength)
                name = name.Substring(0, Math.Max(0, maxLineLength - suffix.Length)).TrimEnd();
            return (name + suffix).PadRight(minNameLength);
        }

        /// <summary>
        /// A number written with a dot or a comma; 0 when it cannot be read.
        /// </summary>
        public static decimal GetDecimal(string value)
        {
            return decimal.TryParse((value ?? "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal result) ? result : 0;
        }

        #endregion
    }
}
