/*
 * Logs configuration changes. Each method compares new values with old ones setting by setting,
 * builds one line per reported difference, and writes a single information entry to the event log,
 * headed by a translated title, only when at least one line was produced. Each line's label is the
 * translated DescriptionAttribute of the matching property on Config, PrinterSettings or
 * DocumentPrinterSettings. Every call therefore depends on the property names passed to
 * GetProperty existing on those types.
 */
using AACE.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Common.Helpers;
using EventLogger;

namespace FENROREX.Fiskalizator.Common.Helpers
{
    public class SettingsComparer
    {
        /// <summary>
        /// Compares the given values with the current static Config values, not with a passed-in
        /// settings object.
        /// </summary>
        public void PanelSettings(string panelLogin, string shopName)
        {
            var sb = new StringBuilder();
            sb.Append(CompareSetting(typeof (Config).GetProperty("PanelLogin"), panelLogin, Config.PanelLogin));
            sb.Append(CompareSetting(typeof (Config).GetProperty("ShopName"), shopName, Config.ShopName));

            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                Log.WriteToLog("ZmianaKonfiguracjiPanelu".TranslateKey() + Environment.NewLine + sb.ToString(), EventLogEntryType.Information, Log.PanelEventCodes.Settings);
            }
        }

        /// <summary>
        /// The arguments are given in new, old order for every setting. A single log entry covers
        /// all the settings that changed.
        /// </summary>
        public void PrinterMainSettings(PrinterSettings oldSettings, PrinterSettingsLight newSettings)
        {
            var sb = new StringBuilder();
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("ListenerOn"), newSettings.ListenerOn, oldSettings.ListenerOn));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("PanelEnable"), newSettings.PanelEnable, oldSettings.PanelEnable));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("FiscalPrinterModel"), newSettings.PrinterModel, oldSettings.FiscalPrinterModel));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("FiscalPrinterProducer"), newSettings.PrinterProducer, oldSettings.FiscalPrinterProducer));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("FiscalPrinterPort"), newSettings.PrinterPort, oldSettings.FiscalPrinterPort));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("CanPrintInvoice"), newSettings.CanPrintInvoice, oldSettings.CanPrintInvoice));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("CanPrintReceipt"), newSettings.CanPrintReceipt, oldSettings.CanPrintReceipt));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("MaxBuyerDataLineNumber"), newSettings.MaxBuyerDataLineNumber, oldSettings.MaxBuyerDataLineNumber));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("MaxCharProductName"), newSettings.MaxCharProductName, oldSettings.MaxCharProductName));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("Currency"), newSettings.Currency, oldSettings.Currency));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("DefaultVat"), newSettings.DefaultVat, oldSettings.DefaultVat));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("NoVat"), newSettings.NoVat, oldSettings.NoVat));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("PrinterPanelName"), newSettings.PrinterPanelName, oldSettings.PrinterPanelName));
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                Log.WriteToLog("ZmianaGlownychUstawienDrukarki".TranslateKey() + Environment.NewLine + sb.ToString(), EventLogEntryType.Information, Log.PanelEventCodes.Settings);
            }
        }

        /// <summary>
        /// Compares the advanced options passed in separately against oldSettings, including the
        /// on-delivery payment type and the system-number option.
        /// </summary>
        public void PrinterAdvancedSettings(PrinterSettings oldSettings, bool identifyReceiptItems, bool printRebates, bool printPurchasersNip, PaymentType onDeliveryPayment, SystemNumberType printSystemNumber)
        {
            var sb = new StringBuilder();
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("IdentifyReceiptItems"), identifyReceiptItems, oldSettings.IdentifyReceiptItems));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("PrintRebates"), printRebates, oldSettings.PrintRebates));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("PrintPurchasersNip"), printPurchasersNip, oldSettings.PrintPurchasersNip));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("OnDeliveryPayment"), onDeliveryPayment, oldSettings.OnDeliveryPayment));
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("PrintSystemNumber"), printSystemNumber, oldSettings.PrintSystemNumber));
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                Log.WriteToLog("ZmianaZaawansowanychUstawienDrukarki".TranslateKey() + Environment.NewLine + sb.ToString(), EventLogEntryType.Information, Log.PanelEventCodes.Settings);
            }
        }

        public void PrinterVatRates(VatRates oldSettings, VatRates newSettings, string modelName)
        {
            var sb = new StringBuilder();
            // Both rate sets are compared as their ToString output, so only differences that show
            // in that text are logged.
            sb.Append(CompareSetting(typeof (PrinterSettings).GetProperty("VatRates"), newSettings.ToString(), oldSettings.ToString()));
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                // The model name is placed in the header line so the entry shows which printer's
                // rates changed.
                Log.WriteToLog("ZmianaUstawienStawekVatDla".TranslateKey() + " " + modelName + Environment.NewLine + sb.ToString(), EventLogEntryType.Information, Log.PanelEventCodes.Settings);
            }
        }

        /// <summary>
        /// Compares document-printer settings. readerType and readerPath are matched against the
        /// PDFReader and PDFReaderPath properties.
        /// </summary>
        public void DocumentMain(DocumentPrinterSettings oldSettings, bool listenerOn, bool panelEnable, string printerPanelName, string printerName, string readerType, string readerPath)
        {
            var sb = new StringBuilder();
            sb.Append(CompareSetting(typeof (DocumentPrinterSettings).GetProperty("ListenerOn"), listenerOn, oldSettings.ListenerOn));
            sb.Append(CompareSetting(typeof (DocumentPrinterSettings).GetProperty("PanelEnable"), panelEnable, oldSettings.PanelEnable));
            sb.Append(CompareSetting(typeof (DocumentPrinterSettings).GetProperty("PrinterPanelName"), printerPanelName, oldSettings.PrinterPanelName));
            sb.Append(CompareSetting(typeof (DocumentPrinterSettings).GetProperty("PrinterName"), printerName, oldSettings.PrinterName));
            sb.Append(CompareSetting(typeof (DocumentPrinterSettings).GetProperty("PDFReader"), readerType, oldSettings.PDFReader));
            sb.Append(CompareSetting(typeof (DocumentPrinterSettings).GetProperty("PDFReaderPath"), readerPath, oldSettings.PDFReaderPath));
            if (!string.IsNullOrEmpty(sb.ToString()))
            {
                Log.WriteToLog("ZmianaUstawienDrukarkiDoDokumentow".TranslateKey() + Environment.NewLine + sb.ToString(), EventLogEntryType.Information, Log.PanelEventCodes.Settings);
            }
        }

        /// <summary>
        /// Produces a line only when Comparer.ComparerPrimitiveValue returns true and the property
        /// carries a DescriptionAttribute, otherwise null, which StringBuilder.Append ignores. For
        /// example, ListenerOn going from false to true gives "&lt;description&gt; True (False)"
        /// plus a newline. A null PropertyInfo throws once the comparison returns true.
        /// </summary>
        private string CompareSetting<T>(PropertyInfo type, T valueNew, T valueOld)
        {
            if (Comparer.ComparerPrimitiveValue(valueNew, valueOld))
            {
                // The type match is exact, so a subclass of DescriptionAttribute is not picked up.
                DescriptionAttribute desc = (DescriptionAttribute)type.GetCustomAttributes(true).FirstOrDefault(atr => atr.GetType() == typeof (DescriptionAttribute));
                if (desc != null)
                {
                    return desc.Description.TranslateKey() + " " + (valueNew != null ? valueNew.ToString() : null) + " (" + (valueOld != null ? valueOld.ToString() : null) + ")" + Environment.NewLine;
                }
            }
            return null;
        }
    }
}
