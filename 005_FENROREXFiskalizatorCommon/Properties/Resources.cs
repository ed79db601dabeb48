using System.IO;
using System.Reflection;

namespace FENROREX.Fiskalizator.Common.Properties
{
    /// <summary>
    /// The test documents, embedded in the assembly: an A4 test page and a courier-label test page.
    /// </summary>
    public static class Resources
    {
        public static byte[] tmp { get { return Read("tmp.pdf"); } }

        public static byte[] test_label_print { get { return Read("test_label_print.pdf"); } }

        private static byte[] Read(string name)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROREX.Fiskalizator.Common.Properties." + name))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
