// Stand-in helper shared by the fiscal-device stand-ins: the journal of what a device would print.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FiscalStandIn
{
    /// <summary>
    /// Appends one line per device event to the file named by FISKAL_JOURNAL:
    /// driver, event, then name=value fields, tab-separated. FISKAL_FAIL lists (comma-separated)
    /// the device calls that fail the way the device reports a failure.
    /// </summary>
    internal static class Journal
    {
        private static readonly object sync = new object();

        public static void Write(string driver, string evt, params object[] fields)
        {
            string path = Environment.GetEnvironmentVariable("FISKAL_JOURNAL");
            if (string.IsNullOrEmpty(path))
                return;
            var line = new StringBuilder(driver).Append('\t').Append(evt);
            for (int i = 0; i + 1 < fields.Length; i += 2)
                line.Append('\t').Append(fields[i]).Append('=').Append(Text(fields[i + 1]));
            lock (sync)
            {
                File.AppendAllText(path, line.Append('\n').ToString());
            }
        }

        public static bool Fails(string call)
        {
            string fail = Environment.GetEnvironmentVariable("FISKAL_FAIL") ?? "";
            return fail.Split(',').Any(c => c.Trim() == call);
        }

        private static string Text(object value)
        {
            string text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            return text.Replace('\t', ' ').Replace('\r', '|').Replace('\n', '|');
        }
    }
}
