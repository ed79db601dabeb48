using System;
using System.IO;
using AACE.Localization;
using FENROREX.Fiskalizator.Common;
using Newtonsoft.Json;

namespace Tests
{
    /// <summary>
    /// What the tests share: the program's language, set once per process as the start sets it,
    /// fresh folders, a settings folder of its own pointed at the panel stand-in, and the journal
    /// of the device stand-ins.
    /// </summary>
    public static class TestEnv
    {
        public const string Shop = "shop.test:8443";

        static TestEnv()
        {
            Loc.Initialize(Lang.En);
            EventLogger.Log.LogName = "Fiskalizator";
            EventLogger.Log.ApplicationName = "Fiskalizator";
        }

        public static void English()
        {
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fisk-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Empty settings in a new folder, with the shop and login of the panel stand-in, whose
        /// state is reset to know this installation's access key.
        /// </summary>
        public static void Settings()
        {
            Environment.SetEnvironmentVariable("FISKALIZATOR_DATA_DIR", NewFolder());
            Config.Load();
            Config.ShopName = Shop;
            Config.PanelLogin = "admin";
            Config.PanelPassword = "secret";
            Panel(new { });
        }

        public static string PanelDir
        {
            get { return Environment.GetEnvironmentVariable("PANEL_DIR") ?? "/tmp/fiskalizator-panel"; }
        }

        /// <summary>
        /// Writes the panel stand-in's state: the shop and what the test adds (orders, items, updates).
        /// </summary>
        public static void Panel(object extra)
        {
            var state = Newtonsoft.Json.Linq.JObject.FromObject(extra);
            state["shop"] = Newtonsoft.Json.Linq.JObject.FromObject(new
            {
                login = "admin", password = "secret", client_id = 4711, currencies = new[] { "PLN", "EUR" },
                instanceAccessKey = Config.ValidationKey
            });
            File.WriteAllText(Path.Combine(PanelDir, "state.json"), state.ToString(Formatting.None));
        }

        /// <summary>
        /// A new journal for the device stand-ins; FISKAL_FAIL names the device calls that fail.
        /// </summary>
        public static string Journal(string fail = "")
        {
            string path = Path.Combine(NewFolder(), "journal.txt");
            Environment.SetEnvironmentVariable("FISKAL_JOURNAL", path);
            Environment.SetEnvironmentVariable("FISKAL_FAIL", fail);
            return path;
        }

        public static string[] Read(string journal)
        {
            return File.Exists(journal) ? File.ReadAllLines(journal) : new string[0];
        }
    }
}
