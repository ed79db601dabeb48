/*
 * Serves the program's icons and images from two embedded manifest resources, building a new Icon
 * or Image from a fresh resource stream on every property read.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace FENROREX.Fiskalizator.Properties
{
    /// <summary>
    /// The editions' icons and images. The art is not in the sources: every member is a blank
    /// placeholder (blank.ico, blank.png).
    /// </summary>
    internal static class Resources
    {
        internal static Icon fenrorex { get { return BlankIcon(); } }
        internal static Icon fenrorex_disabled { get { return BlankIcon(); } }
        internal static Icon calrotix { get { return BlankIcon(); } }
        internal static Icon calrotix_disabled { get { return BlankIcon(); } }
        internal static Image baner3 { get { return BlankImage(); } }
        internal static Image wf_baner3 { get { return BlankImage(); } }
        internal static Image main_baner { get { return BlankImage(); } }
        internal static Image wf_main_baner { get { return BlankImage(); } }
        internal static Image splash_screen { get { return BlankImage(); } }
        internal static Image wf_splash_screen { get { return BlankImage(); } }
        internal static Image brand_wf { get { return BlankImage(); } }

        /// <summary>
        /// Each call builds a new Icon, so two reads of the same property return two distinct
        /// objects.
        /// </summary>
        private static Icon BlankIcon()
        {
            return new Icon(Stream("blank.ico"));
        }

        private static Image BlankImage()
        {
            return Image.FromStream(Stream("blank.png"));
        }

        /// <summary>
        /// The resource name is this namespace prefix plus the file name; GetManifestResourceStream
        /// returns null when no embedded resource has that exact name.
        /// </summary>
        private static Stream Stream(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("FENROREX.Fiskalizator.Properties." + name);
        }
    }
}
