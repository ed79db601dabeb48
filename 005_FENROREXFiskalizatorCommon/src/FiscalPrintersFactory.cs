/*
 * Builds fiscal printer objects from stored printer settings. A producer and model name are
 * matched against the model catalogue held by the shared printers info provider, which
 * LoadDefaultFile asks to load. The matched model's driver id then picks the concrete printer
 * class. The port-based lookups also initialize the printer before returning it. The factory can
 * also list serial port names to choose from.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using AACE;
using AACE.Localization;
using EventLogger;
using FENROREX.Fiskalizator.Common.FiscalPrinters.helpers;
using FENROREX.Fiskalizator.Common.FiscalPrinters.Posnet;

namespace FENROREX.Fiskalizator.Common
{
  public class FiscalPrintersFactory
  {
    /// <summary>
    /// The single shared instance, created on the first read of Instance.
    /// </summary>
    private static FiscalPrintersFactory _instance;
    private static object syncroot = new Object();
    private readonly PrintersInfoProvider _printersInfoProvider;
    
    private FiscalPrintersFactory()
    {
      _printersInfoProvider = PrintersInfoProvider.Instance;
    }

    public static FiscalPrintersFactory Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new FiscalPrintersFactory();
        }
        return _instance;
      }
    }

    #region Properties

    private IEnumerable<PrinterModel> Models
    {
      get { return _printersInfoProvider.Models.AsEnumerable(); }
    }

    /// <summary>
    /// Lists the serial ports present on the machine. If none are found, an empty list is returned;
    /// if querying the ports throws, the names COM1 to COM100 are offered instead.
    /// </summary>
    public List<string> AvailablePorts
    {
      get
      {
        string[] ports;
        try
        {
          ports = SerialPort.GetPortNames();
          if (!ports.Any())
          {
            return new List<string>();
          }
        }
        catch
        {
          ports = HundredPorts.ToArray();
        }
        return ports.ToList();
      }
    }

    public List<string> HundredPorts
    {
      get
      {
        // Range(1, 100) yields 1 through 100, so the names run from "COM1" to "COM100".
        return Enumerable.Range(1, 100).Select(port => "COM" + port).ToList();
      }
    }
    #endregion Properties

    public void LoadDefaultFile()
    {
      this._printersInfoProvider.Load();
    }

    /// <summary>
    /// Looks up the settings stored for a numeric port and returns null when none exist. Otherwise
    /// it builds the printer from the stored producer and model, and initializes it before
    /// returning.
    /// </summary>
    public FiscalPrinter GetByPort(int port)
    {
      var settings = Config.PrintersSettings.FetchByPort(port);
      if (settings == null)
      {
        return null;
      }

      var printer = GetPrinterBySettings(settings);
      printer.InitializePrinter();
      return printer;
    }

    /// <summary>
    /// Works like GetByPort but is keyed by the COM port name instead of a number.
    /// </summary>
    public FiscalPrinter GetByComPort(string port)
    {
      var settings = Config.PrintersSettings.FetchByCOMPort(port);
      if (settings == null)
      {
        return null;
      }

      var printer = GetPrinterBySettings(settings);
      printer.InitializePrinter();
      return printer;
    }

    public FiscalPrinter GetPrinterBySettings(PrinterSettings settings)
    {
      var fiscalPrinter = GetPrinterByProducer(settings.FiscalPrinterProducer, settings.FiscalPrinterModel,
       settings);
      return fiscalPrinter;
    }

    public FiscalPrinter GetPrinterByProducer(String producerName, String printerModel, PrinterSettings settings)
    {
      // Both the producer and the model name must match exactly, and the first matching catalogue
      // entry is used.
      var model = Models.FirstOrDefault(m => m.Producer == producerName & m.ModelName == printerModel);
      if (model == null)
      {
        // The translated message is a format string filled with the model and then the producer,
        // with a null name shown as "null" in quotes.
        throw new Exception(
          String.Format(
            "ModelXProducentaXNieJestWspierany"
              .TranslateKey(), printerModel ?? "\"null\"",
            producerName ?? "\"null\""));
      }
      return GetPrinter(model, settings);
    }

    #region GetPrinter

    /// <summary>
    /// loadDriver defaults to true and is passed on to the drivers whose constructors accept it.
    /// </summary>
    public FiscalPrinter GetPrinter(PrinterModel model, PrinterSettings settings, bool loadDriver = true)
    {
      return GetPrinterByDriver(model.DriverId, model.DriverInfo, settings, loadDriver);
    }

    public FiscalPrinter GetPrinterByDriver(string driverId, string driverInfo, PrinterSettings settings,
        bool loadDriver)
    {
      FiscalPrinter fiscalPrinter = null;
      // Driver ids are compared exactly, and any id not listed here leaves the result null.
      // Novitus and Elzab also receive the model's driver info. The two newer Posnet classes and
      // Elzab take no loadDriver flag.
      switch (driverId)
      {
        case "NovitusFiscalPrinter":
          fiscalPrinter = new NovitusFiscalPrinter(driverInfo, settings, loadDriver);
          break;
        case "OldPosnetFiscalPrinter":
          fiscalPrinter = new OldThermalFiscalPrinter(settings, loadDriver);
          break;
        case "PosnetFiscalPrinter":
          fiscalPrinter = new ThermalFiscalPrinter(settings, loadDriver);
          break;
        case "InnovaFiscalPrinter":
          fiscalPrinter = new InnovaFiscalPrinter(settings, loadDriver);
          break;
        case "NewPosnetFiscalPrinter":
          fiscalPrinter = new PosnetFiscalPrinter(settings);
          break;
        case "NewPosnetFiscalPrinterOnline":
          fiscalPrinter = new PosnetFiscalPrinterOnline(settings);
          break;
        case "ElzabFiscalPrinter":
          fiscalPrinter = new ElzabFiscalPrinter(driverInfo, settings);
          break;
      }
      return fiscalPrinter;
    }
    #endregion GetPrinter
  }
}
