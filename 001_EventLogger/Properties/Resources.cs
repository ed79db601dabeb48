using System.IO;
using System.Reflection;

namespace EventLogger.Properties
{
    /// <summary>
    /// The language packs, embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        internal static string pol_langpack { get { return Read("pol.langpack"); } }

        internal static string eng_langpack { get { return Read("eng.langpack"); } }

        private static string Read(string name)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EventLogger.Properties." + name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
