using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace EventLogger
{
  /// <summary>
  /// Class which logging information into event log
  /// </summary>
  public static class Log
  {
    private static string applicationName;
    private static string logName;
    private static string applicationVersion;


    public enum PanelEventCodes
    {
      AppError = 0,
      LicenceError, 
      ConnectionError,
      ConfigChanged,
      PrintRequest,
      PrintRequestResult,
      Settings,
      Default,
      FSK_UNEXPECTED,
      DRIVER_INIT,
      USER,
      OrdersDocumentsErrorFault,
      OrdersDocumentsDocumentTypeError,
      OrdersDocumentsMissingDocument,
      OrdersDocumentsDownloadingError
    }

    /// <summary>
    /// Event log name
    /// </summary>
    public static string LogName
    {
      get { return string.IsNullOrEmpty(logName) ? "" : logName; }
      set { logName = value; }
    }
    /// <summary>
    /// This is application name
    /// </summary>
    public static string ApplicationName
    {
      get { return string.IsNullOrEmpty(applicationName) ? "" : applicationName; }
      set { applicationName = value; }
    }

    public static string ApplicationVersion
    {
      get { return string.IsNullOrEmpty(applicationVersion) ? "" : applicationVersion; } 
      set { applicationVersion = value; }
    }
    /// <summary>
    /// Writing information into log
    /// </summary>
    /// <param name="message">message</param>
    public static void WriteInformation(string message)
    {
      WriteToLog(message, EventLogEntryType.Information, PanelEventCodes.AppError);
    }

    /// <summary>
    /// Writing error into log
    /// </summary>
    /// <param name="message">message</param>
    /// <param name="eventCode"> The application-specific identifier for the event.</param>
    public static void WriteError(string message, PanelEventCodes eventCode = PanelEventCodes.AppError)
    {
      
      WriteToLog(message, EventLogEntryType.Error, eventCode);
    }

    /// <summary>
    /// Writing warning into log
    /// </summary>
    /// <param name="message">message</param>
    /// <param name="eventCode"> The application-specific identifier for the event.</param>
    public static void WriteWarning(string message, PanelEventCodes eventCode = PanelEventCodes.AppError)
    {
      WriteToLog(message, EventLogEntryType.Warning, eventCode);
    }
    /// <summary>
    /// Writing debug information into log
    /// </summary>
    /// <param name="message">message</param>
    public static void Debug(string message)
    {
      if (System.Diagnostics.Debugger.IsAttached)
        WriteInformation(message);
    }

    /// <summary>
    /// Writing message into windows event log
    /// </summary>
    /// <param name="message">message</param>
    /// <param name="type">Event log entry type</param>
    /// <param name="eventCode"> The application-specific identifier for the event.</param>
    public static void WriteToLog(string message, EventLogEntryType type, PanelEventCodes eventCode = PanelEventCodes.AppError)
    {
      // Log name and source are one and the same string, so each application that sets LogName
      // gets its own log and source.
      using EventLog log = new EventLog(LogName) { Source = LogName };

      // Every failure is swallowed, including a missing right to create the source, so logging
      // never throws into the caller.
      try
      {
        if (!EventLog.SourceExists(LogName))
        {
          EventLog.CreateEventSource(LogName, LogName);
        }
        // 32766 is the per-entry size limit used here, counted in ASCII bytes, so each character
        // counts as one byte.
        if (Encoding.ASCII.GetByteCount(message) > 32766)
        {
          List<string> chunks = Common.SplitIntoChunks(message, 32766);
          // Split parts are written without the event code, so they get instance id 0 and later
          // map to AppError when sent.
          chunks.ForEach((string ev)=>log.WriteEntry(ev, type));
        }
        else
        {
          log.WriteEntry(message, type, (int)eventCode);
        }
      }
      catch { }
    }

    /// <summary>
    /// Получение имена по коду события
    /// </summary>
    /// <param name="eventCode"></param>
    /// <returns></returns>
    private static string GetEventCodeName(PanelEventCodes eventCode)
    {
      // An unknown code falls back to the app_error name instead of failing.
      string result = "";
      switch (eventCode)
      {
        case PanelEventCodes.AppError:
          result = ApplicationName + "_app_error";
          break;
        case PanelEventCodes.LicenceError:
          result = ApplicationName + "_licence_error";
          break;
        case PanelEventCodes.ConnectionError:
          result = ApplicationName + "_conn_error";
          break;
        case PanelEventCodes.ConfigChanged:
          result = ApplicationName + "_config_changed";
          break;
        case PanelEventCodes.PrintRequest:
          result = ApplicationName + "_print_request";
          break;
        case PanelEventCodes.PrintRequestResult:
          result = ApplicationName + "_print_request_result";
          break;
        case PanelEventCodes.Settings:
          result = ApplicationName + "_settings";
          break;
        case PanelEventCodes.Default:
          result = ApplicationName + "_default";
          break;
        case PanelEventCodes.FSK_UNEXPECTED:
          result = ApplicationName + "_fsk_unexpected";
          break;
        case PanelEventCodes.DRIVER_INIT:
          result = ApplicationName + "_driver_init";
          break;
        case PanelEventCodes.USER:
          result = ApplicationName + "_user";
          break;
        case PanelEventCodes.OrdersDocumentsErrorFault:
          result = ApplicationName + "_orders_documents_error_fault";
          break;
        case PanelEventCodes.OrdersDocumentsDocumentTypeError:
          result = ApplicationName + "_orders_documents_document_type_error";
          break;
        case PanelEventCodes.OrdersDocumentsMissingDocument:
          result = ApplicationName + "_orders_documents_missing_document";
          break;
        case PanelEventCodes.OrdersDocumentsDownloadingError:
          result = ApplicationName + "_orders_documents_downloading_error";
          break;
        default:
          result = ApplicationName + "_app_error";
          break;
      }

      return result;
    }

    /// <summary>
    /// Метод чтения журнала Windows и отправки запись в журнал Backoffice
    /// </summary>
    /// <param name="shop">Магазин</param>
    /// <param name="login">Логин</param>
    /// <param name="pass">Пароль</param>
    public static void SendEvents(string shop, string login, string pass)
    {
      // если журналдата создан
      if (EventLog.SourceExists(LogName))
      {
        // Only Warning and Error entries go to the back office, while Information entries are
        // skipped but still lost when the log is cleared.
        List<ApiEventLog.eventType> eventsList = new List<ApiEventLog.eventType>();
        // создание списка записей
        List<int> deleteIndexes = new List<int>();
        using EventLog log = new EventLog(LogName);

        // чтение записей из журнала лога
        foreach (EventLogEntry entry in log.Entries)
        {
          if (entry.EntryType != EventLogEntryType.Information)
          {
            // Enum.Parse throws on an instance id that is no PanelEventCodes value, which aborts
            // the whole send before anything is posted.
            eventsList.Add(new ApiEventLog.eventType()
            {
              module = ApplicationName,
              event_code = GetEventCodeName((Log.PanelEventCodes)Enum.Parse(typeof(Log.PanelEventCodes), entry.InstanceId.ToString())),
              element_id = ApplicationVersion,
              details = entry.Message,
              event_datetime = entry.TimeWritten.ToString("yyyy-MM-dd HH:mm:ss")
            });

            // Entry indexes are passed along so the receiver knows which records were sent.
            deleteIndexes.Add(entry.Index);
          }
        }

        // отправка пакета на backoffice
        if (PanelEventLog.SendPackagesEventsToPanel(shop, login, pass, eventsList, deleteIndexes))
        {
          // чистка журнала лога
          log.Clear();
        }
      }
    }
  }
}
