/*
 * Keeps a request log in the SQLite file LogRequest.db3 under the common app data Logs folder.
 * Each Log call opens a connection, makes sure the Logs table exists, inserts one row stamped with
 * local time and closes the connection. Failures in logging or in deleting the file go to the
 * event log instead of propagating.
 */
using System;
using System.IO;
using SQLite;

namespace FENROREX.Fiskalizator.Common
{
    public class LogRequestHelper
    {
        static readonly string dbName = "LogRequest.db3";
        private static string GetLogDbPath => GetLogDbDirectoryPath + Path.DirectorySeparatorChar + dbName;

        /// <summary>
        /// Creates the folder on any access where it is missing, so the database path always points
        /// into an existing directory.
        /// </summary>
        public static string GetLogDbDirectoryPath
        {
            get
            {
                string path = Config.GetCommonAppDataDir() + Path.DirectorySeparatorChar + "Logs";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public static bool DeleteLogDb()
        {
            try
            {
                if (File.Exists(GetLogDbPath))
                    File.Delete(GetLogDbPath);

                // A missing file also counts as success.
                return true;
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError($"{AACE.Localization.LocExtensions.TranslateKey("BladPodczasUsuwaniaPlikuLogowWydrukow")}. {AACE.Localization.LocExtensions.TranslateKey("SzczegolyPonizej")}:{Environment.NewLine}{ex.FullMessage()}");
                return false;
            }
        }

        public static void Log(LogType type, string log)
        {
            try
            {
                SQLiteConnection db = new SQLiteConnection(GetLogDbPath);
                db.CreateTable<Logs>();
                Logs logItem = new Logs()
                {
                    Date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    Type = type.ToString(),
                    Log = log
                };

                db.Insert(logItem);
                db.Close();
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError($"{AACE.Localization.LocExtensions.TranslateKey("BladPodczasZapisuLogowWydrukow")}. {AACE.Localization.LocExtensions.TranslateKey("SzczegolyPonizej")}:{Environment.NewLine}{ex.FullMessage()}");
            }
        }
    }

    [Table("Logs")]
    public class Logs
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Text in yyyy-MM-dd HH:mm:ss form, which sorts chronologically as a string.
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// Holds the LogType member name.
        /// </summary>
        public string Type { get; set; }
        public string Log { get; set; }
    }
}
