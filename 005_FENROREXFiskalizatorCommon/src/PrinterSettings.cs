/*
 * Holds one fiscal printer's configuration as a string-to-string dictionary and exposes it as
 * typed properties that parse on read and format on write. Each entry is keyed by the text
 * Utils.GetStringValue gives for a PrinterSettingsTypes member. The XmlElement properties let XML
 * serialization write and restore the dictionary entry by entry, while the XmlIgnore properties
 * are enum or shortcut views over those same entries. CreateNew is the main way to build an
 * instance: it seeds an empty-string entry for every PrinterSettingsTypes member before applying
 * defaults, because several getters index the dictionary directly. DeepCopy, Equals and the
 * connection summary build on the stored connection type, COM port, address and network port.
 */
namespace FENROREX.Fiskalizator.Common
{
    using AACE.DataTableParser;
    using FENROREX.Fiskalizator.Common.Json;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;

    public class PrinterSettings : IDeepCopyable<PrinterSettings>, IPrinterSettings
    {
        /// <summary>
        /// Fallback for MaxBuyerDataLineNumber when the stored text does not parse, and also the
        /// value CreateNew writes.
        /// </summary>
        private const Int32 DefaultMaxBuyerDataLineNumber = 3;

        /// <summary>
        /// Kept as a plain property outside the settings dictionary, so DeepCopy copies it
        /// separately and ToString does not list it.
        /// </summary>
        [XmlElement("id")]
        public String PrinterID { get; set; }

        [XmlIgnore]
        public Boolean NoID { get { return String.IsNullOrEmpty(this.PrinterID); } }

        [XmlIgnore]
        public Boolean HasID { get { return !this.NoID; } }

        [XmlIgnore]
        public Boolean ListenerOn { get { return this.HTTPListenerOn; } }

        [XmlIgnore]
        public Int32? ServicePort { get { return this.HTTPServicePort; } }

        /// <summary>
        /// True for any non-empty port string; the text is not checked against the ports that
        /// actually exist.
        /// </summary>
        [XmlIgnore]
        public Boolean COMPortConfigured { get { return !String.IsNullOrEmpty(this.FiscalPrinterPort); } }

        [Description("PortDrukarki")]
        [XmlElement("FiscalPrinterPort")]
        public string FiscalPrinterPort
        {
            // Indexes the dictionary directly, so a read throws KeyNotFoundException if the key
            // was never written; CreateNew seeds the key with an empty string.
            get => settings[Utils.GetStringValue(PrinterSettingsTypes.PrinterPort)];
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.PrinterPort)] = value;
        }

        [Description("PortDostepuDoDrukarki")]
        [XmlElement("HTTPServicePort")]
        public Int32? HTTPServicePort 
        { 
            get 
            {
                Int32 port;

                // An empty or non-numeric entry yields null, e.g. "" gives null and "8080" gives
                // 8080.
                return Int32.TryParse(this.settings[Utils.GetStringValue(PrinterSettingsTypes.ServicePort)], out port) ? (Int32?)port : null;
            }
            // Convert.ToString on a null port returns an empty string, so null round-trips:
            // setting null stores "" and the getter parses that back to null.
            set { this.settings[Utils.GetStringValue(PrinterSettingsTypes.ServicePort)] = Convert.ToString(value); } 
        }
        

        [Description("ProducentDrukarki")]
        [XmlElement("FiscalPrinterProducer")]
        public String FiscalPrinterProducer 
        { 
            get => settings[Utils.GetStringValue(PrinterSettingsTypes.Producer)];
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.Producer)] = value;
        }

        [Description("ModelDrukarki")]
        [XmlElement("FiscalPrinterModel")]
        public String FiscalPrinterModel 
        { 
            get => settings[Utils.GetStringValue(PrinterSettingsTypes.Model)];
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.Model)] = value;
        }

        [Description("TypPolaczenia")]
        [XmlElement("PrinterConnectionTypeType")]
        public String PrinterConnectionTypeType
        {
            // Goes through GetAndAddIfNotExists, so a missing key reads as an empty string and is
            // inserted rather than throwing.
            get => GetAndAddIfNotExists(PrinterSettingsTypes.PrinterConnectionTypeType);
            set => SetAndAddIfNotExists(PrinterSettingsTypes.PrinterConnectionTypeType, value);
        }

        [XmlIgnore]
        public PrinterConnectionTypes PrinterConnectionType
        {
            // Matches the stored text against each enum member's name, case-sensitively; empty or
            // unknown text yields the enum's zero value, so an unset connection type reads as that
            // member.
            get => Enum.GetValues(typeof(PrinterConnectionTypes)).Cast<PrinterConnectionTypes>()
                .FirstOrDefault(type => type.ToString() == this.PrinterConnectionTypeType);
            set => this.PrinterConnectionTypeType = value.ToString();
        }

        [Description("DostepnaDlaWydrukowWPanelu")]
        [XmlElement("PanelEnable")]
        public bool PanelEnable
        {
            // Convert.ToString(true) stores "True" and the getter lowercases before comparing, so
            // "TRUE" or "true" also read as true, while empty or any other text reads as false.
            get => GetAndAddIfNotExists(PrinterSettingsTypes.PanelEnable).ToLower() == "true";
            set => SetAndAddIfNotExists(PrinterSettingsTypes.PanelEnable, Convert.ToString(value));
        }

        [Description("NazwaDrukarkiWPanelu")]
        [XmlElement("PrinterPanelName")]
        public String PrinterPanelName
        {
            get => GetAndAddIfNotExists(PrinterSettingsTypes.PrinterPanelName);
            set => SetAndAddIfNotExists(PrinterSettingsTypes.PrinterPanelName, value);
        }

        [Description("WalutaEwidencyjnaDrukarkiWybierzTakaSamaJakaJestUstawionaWUrzadzeniu")]
        [XmlElement("Currency")]
        public String Currency 
        { 
            get => GetAndAddIfNotExists(PrinterSettingsTypes.Currency);
            set => SetAndAddIfNotExists(PrinterSettingsTypes.Currency, value);
        }

        [Description("PozwalajNaWydrukParagonowFiskalnychBezVATDoZamowienPochodzacychSpozaWybranegoKraju")]
        [XmlElement("NoVat")]
        public Boolean NoVat 
        { 
            // Same lowercase "true" test as PanelEnable; a missing entry is inserted as empty and
            // reads as false.
            get => GetAndAddIfNotExists(PrinterSettingsTypes.NoVat).ToLower() == "true";
            set => SetAndAddIfNotExists(PrinterSettingsTypes.NoVat, Convert.ToString(value));
        }

        [Description("DlaTowarowDoZamowienBezVATNaParagonieFiskalnymDrukujStawkeVAT")]
        [XmlElement("DefaultVat")]
        public String DefaultVat 
        {
            get => GetAndAddIfNotExists(PrinterSettingsTypes.DefaultVat);
            set => SetAndAddIfNotExists(PrinterSettingsTypes.DefaultVat, value);
        }

        [Description("ParagonyFiskalne")]
        [XmlElement("CanPrintReceipt")]
        public Boolean CanPrintReceipt 
        { 
            get => GetAndAddIfNotExists(PrinterSettingsTypes.CanPrintReceipt).ToLower() == "true";
            set => SetAndAddIfNotExists(PrinterSettingsTypes.CanPrintReceipt, Convert.ToString(value));
        }

        [Description("FakturyVat")]
        [XmlElement("CanPrintInvoice")]
        public Boolean CanPrintInvoice 
        { 
            get => GetAndAddIfNotExists(PrinterSettingsTypes.CanPrintInvoice).ToLower() == "true";
            set => SetAndAddIfNotExists(PrinterSettingsTypes.CanPrintInvoice, Convert.ToString(value));
        }

        [Description("AdresIP")]
        [XmlElement("PrinterAddressIp")]
        public String PrinterAddressIp 
        {
            get => GetAndAddIfNotExists(PrinterSettingsTypes.PrinterAddressIp);
            set => SetAndAddIfNotExists(PrinterSettingsTypes.PrinterAddressIp, value);
        }

        [Description("PortInternetowy")]
        [XmlElement("PrinterNetworkPort")]
        public Int32 PrinterNetworkPort 
        {
            get
            {
                Int32 port;

                // Unparsable or empty text gives 0 rather than null, unlike HTTPServicePort.
                return Int32.TryParse(this.GetAndAddIfNotExists(PrinterSettingsTypes.PrinterNetworkPort), out port) ? port : 0;
            }
            set => this.SetAndAddIfNotExists(PrinterSettingsTypes.PrinterNetworkPort, Convert.ToString(value));
        }

        [Description("IloscLiniiNabywcy")]
        [XmlElement("MaxBuyerDataLineNumber")]
        public Int32 MaxBuyerDataLineNumber 
        { 
            get
            {
                Int32 num;

                // Falls back to 3 rather than 0, e.g. an empty entry reads as 3 here, while
                // MaxCharProductName reads an empty entry as 0.
                return Int32.TryParse(this.GetAndAddIfNotExists(PrinterSettingsTypes.MaxBuyerDataLineNumber), out num) ? num : DefaultMaxBuyerDataLineNumber;
            }
            set => this.SetAndAddIfNotExists(PrinterSettingsTypes.MaxBuyerDataLineNumber, Convert.ToString(value));
        }

        [Description("IloscZnakowNazwyTowaru")]
        [XmlElement("MaxCharProductName")]
        public Int32 MaxCharProductName 
        { 
            get 
            {
                Int32 num;

                return Int32.TryParse(this.GetAndAddIfNotExists(PrinterSettingsTypes.MaxCharProductName), out num) ? num : 0;
            }
            set => this.SetAndAddIfNotExists(PrinterSettingsTypes.MaxCharProductName, Convert.ToString(value)); 
        }

        [Description("SterownikDrukarki")]
        [XmlElement("FiscalPrinterDriver")]
        public String FiscalPrinterDriver 
        { 
            get => settings[Utils.GetStringValue(PrinterSettingsTypes.Driver)];
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.Driver)] = value;
        }

        [Description("NasluchHttp")]
        [XmlElement("HTTPListenerOn")]
        public Boolean HTTPListenerOn
        {
            // Convert.ToBoolean accepts "True" or "False" in any case and returns false for null,
            // but it throws FormatException on an empty string, so the seeded empty entry must be
            // overwritten, as CreateNew does, before this is read.
            get => Convert.ToBoolean(settings[Utils.GetStringValue(PrinterSettingsTypes.HttpListener)]);
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.HttpListener)] = Convert.ToString(value);
        }

        [Description("DrukujNIPNabywcy")]
        [XmlElement("PrintPurchasersNip")]
        public Boolean PrintPurchasersNip
        {
            get => Convert.ToBoolean(settings[Utils.GetStringValue(PrinterSettingsTypes.PrintPurchasersNip)]);
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.PrintPurchasersNip)] = Convert.ToString(value);
        }

        [Description("DrukujRabatKwotowy")]
        [XmlElement("PrintRebates")]
        public Boolean PrintRebates
        {
            get => Convert.ToBoolean(settings[Utils.GetStringValue(PrinterSettingsTypes.PrintRebates)]);
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.PrintRebates)] = Convert.ToString(value);
        }

        [Description("SposobNumerowania")]
        [XmlElement("PrintSystemNumberType")]
        public String PrintSystemNumberType
        {
            // Unlike the other direct-index getters, a missing key falls back to the SystemNumber
            // name, and nothing is inserted.
            get => settings.ContainsKey(Utils.GetStringValue(PrinterSettingsTypes.PrintSystemNumberType)) ?
             settings[Utils.GetStringValue(PrinterSettingsTypes.PrintSystemNumberType)] :
             SystemNumberType.SystemNumber.ToString();
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.PrintSystemNumberType)] = value;
        }

        [Description("CzyZostalPodpietyCertyfikat")]
        [XmlElement("IsCertificateAttached")]
        public Boolean IsCertificateAttached
        {
            // A missing key reads as false instead of throwing.
            get => settings.ContainsKey(Utils.GetStringValue(PrinterSettingsTypes.IsCertificateAttached)) ?
             Convert.ToBoolean(settings[Utils.GetStringValue(PrinterSettingsTypes.IsCertificateAttached)]) :
             false;
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.IsCertificateAttached)] = Convert.ToString(value);
        }

        [XmlIgnore]
        public SystemNumberType PrintSystemNumber
        {
            // Same name matching as PrinterConnectionType; unknown or empty text reads as the
            // enum's zero value.
            get => Enum.GetValues(typeof(SystemNumberType)).Cast<SystemNumberType>()
                .FirstOrDefault(type => type.ToString() == this.PrintSystemNumberType);
            set => this.PrintSystemNumberType = value.ToString();
        }

        [Description("DrukujIdTowaruNaParagonie")]
        [XmlElement("IdentifyReceiptItems")]
        public Boolean IdentifyReceiptItems
        {
            get => Convert.ToBoolean(settings[Utils.GetStringValue(PrinterSettingsTypes.IdentifyReceiptItems)]);
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.IdentifyReceiptItems)] = Convert.ToString(value);
        }

        [Description("ZaPobranieDrukuj")]
        [XmlElement("OnDeliveryPaymentType")]
        public String OnDeliveryPaymentType
        {
            get => settings[Utils.GetStringValue(PrinterSettingsTypes.OnDeliveryPaymentType)];
            set => settings[Utils.GetStringValue(PrinterSettingsTypes.OnDeliveryPaymentType)] = value;
        }

        [Description("FormaPlatnosciPrzyOdbiorze")]
        [XmlIgnore]
        public PaymentType OnDeliveryPayment
        {
            // Unknown or empty text reads as PaymentType's zero value.
            get => Enum.GetValues(typeof(PaymentType)).Cast<PaymentType>()
                .FirstOrDefault(type => type.ToString() == this.OnDeliveryPaymentType);
            set => this.OnDeliveryPaymentType = value.ToString();
        }

        /// <summary>
        /// Not stored in the dictionary; DeepCopy clones it through its own DeepCopy, and ToString
        /// appends it after the entries.
        /// </summary>
        [Description("StawkiVat")]
        public VatRates VatRates { get; set; }

        public PrinterSettings DeepCopy()
        {
	        // Copies the entries into a new dictionary so later updates on either instance leave
	        // the other unchanged; VatRates is deep-copied and PrinterID is copied alongside,
	        // since neither lives in the dictionary.
	        PrinterSettings copy =
	            new PrinterSettings(settings.ToDictionary(kvp => kvp.Key, kvp => kvp.Value))
	            {
	                VatRates = this.VatRates.DeepCopy(),
		            PrinterID = this.PrinterID
	            };

	        return copy;
        }

        /// <summary>
        /// Backing store for most settings; the initializer gives the parameterless constructor an
        /// empty dictionary, which CreateNew then replaces.
        /// </summary>
        private Dictionary<String, String> settings = new Dictionary<String, String>();

        private PrinterSettings()
        {
            
        }

        private PrinterSettings(Dictionary<String, String> settings)
        {
            // Rejects null because every dictionary-backed property indexes this field.
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Keeps the given dictionary itself rather than a copy; DeepCopy passes in a freshly
            // built one.
            this.settings = settings;
        }

        /// <summary>
        /// Returns this so that calls can be chained, e.g. settings.UpdateValue(a,
        /// x).UpdateValue(b, y).
        /// </summary>
        public PrinterSettings UpdateValue(PrinterSettingsTypes type, String value)
        {
            String key = Utils.GetStringValue(type);
            this.settings.Set(key, value);

            return this;
        }

        private void SetAndAddIfNotExists(PrinterSettingsTypes type, String value)
        {
            String key = Utils.GetStringValue(type);
            // Delegates to the dictionary's Set extension, using the key for the given type.
            settings.Set(key, value);
        }

        /// <summary>
        /// Reading a missing key inserts an empty entry, so getters that use this method change the
        /// dictionary, and the new entry later appears in ToString.
        /// </summary>
        private String GetAndAddIfNotExists(PrinterSettingsTypes type)
        {
            String key = Utils.GetStringValue(type);

            if (!this.settings.ContainsKey(key))
            {
                this.settings.Add(key, String.Empty);
            }

            return this.settings[key];
        }

        public override String ToString()
        {
            // Writes one line per entry as "[key]: value", with null values printed as "null"; the
            // dictionary's enumeration order decides the line order.
            String summary = String.Join(Environment.NewLine,
                settings.Select(kvp => String.Format("[{0}]: {1}", kvp.Key, kvp.Value??"null")).ToArray());
            
            summary += "; VatRates: " + (this.VatRates != null ? this.VatRates.ToString() : "null");

            return summary;
        }

        public static PrinterSettings CreateNew() 
        {
            PrinterSettings result = new PrinterSettings();
            // Seeds an empty string for every PrinterSettingsTypes member before any property is
            // set, so the direct-index getters find their keys.
            result.settings = Enum.GetValues(typeof(PrinterSettingsTypes)).Cast<PrinterSettingsTypes>()
                .Select(type => Utils.GetStringValue(type))
                .ToDictionary(str => str, str => String.Empty);
            // Every Convert.ToBoolean-backed entry is written below, so none is left as an empty
            // string that would make its getter throw.
            result.HTTPListenerOn = true;
            result.PrintPurchasersNip = false;
            result.PrintRebates = false;
            result.OnDeliveryPayment = PaymentType.Cash;
            result.IdentifyReceiptItems = false;
            result.IsCertificateAttached = false;
            result.PrintSystemNumber = SystemNumberType.SystemNumber;
            result.CanPrintInvoice = false;
            result.CanPrintReceipt = true;
            result.MaxBuyerDataLineNumber = DefaultMaxBuyerDataLineNumber;
            // The shop's zloty when the panel can be asked, PLN when it cannot (no shop set yet,
            // offline), so a printer can be added either way.
            try
            {
                result.Currency = Currencies.PlnType?.id;
            }
            catch (Exception)
            {
                result.Currency = Currencies.PLN;
            }
            result.NoVat = false;
            result.PanelEnable = true;
            result.DefaultVat = "0";
            // At this point PrinterID is unset and HTTPServicePort reads null from the seeded
            // empty entry, so both are passed as null and the returned port is stored.
            result.HTTPServicePort = Config.CheckOrFindAvailablePrinterPort(result.PrinterID, result.HTTPServicePort);
            result.VatRates = VatRates.CreateDefault();

            return result;
        }

        public override int GetHashCode()
        {
            // Uses only FiscalPrinterPort.
            Int32 hash = this.FiscalPrinterPort.GetHashCode();

            return hash;
        }

        public override Boolean Equals(Object obj)
        {
            // The as-cast makes null and objects of any other type unequal.
            if (obj as PrinterSettings == null)
            {
                return false;
            }
            if ((Object)this == obj)
            {
                return true;
            }

            Boolean result = false;

            // Instances are equal only when they share a connection type and point at the same
            // endpoint: network printers by address and port, all other types by COM port string.
            // E.g. two InternetConnection settings with the same address but ports 6444 and 6445
            // are unequal; model, currency and the other fields are ignored.
            if (this.PrinterConnectionType == ((PrinterSettings)obj).PrinterConnectionType)
            {
                switch (this.PrinterConnectionType)
                {
                    case PrinterConnectionTypes.InternetConnection:
                        result = this.PrinterAddressIp == ((PrinterSettings)obj).PrinterAddressIp
                            && this.PrinterNetworkPort == ((PrinterSettings)obj).PrinterNetworkPort;
                        break;
                    default:
                        result = this.FiscalPrinterPort == ((PrinterSettings)obj).FiscalPrinterPort;
                        break;
                }
            }

            return result;
        }

        public String GetVatSymbolNewPosnet(ReceiptItem item, Char forcedVatSymbol)
        {
            // Forwards to VatRates, which must be set first.
            return this.VatRates.GetVatSymbolNewPosnet(item, forcedVatSymbol);
        }

        public String GetSymbolByVat(Decimal vat, Boolean vatFree, Char forcedVatSymbol)
        {
            return this.VatRates.GetSymbolByVat(vat, vatFree, forcedVatSymbol);
        }

        public String GetPrinterConnetionSummary()
        {
            String summary;
            // E.g. an InternetConnection printer with address "printer1" and port 6444 gives
            // "printer1:6444"; any other connection type gives the COM port string.
            switch (PrinterConnectionType)
            {
                case PrinterConnectionTypes.InternetConnection:
                    summary= this.PrinterAddressIp + ":" + this.PrinterNetworkPort.ToString();
                    break;
                default:
                    summary = this.FiscalPrinterPort;
                    break;
            }

            return summary;
        }
    }
}
