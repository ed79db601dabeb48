using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace AACE.Localization
{
    /// <summary>
    /// A language pack: &lt;langpack culture local english language&gt; with one &lt;t k="key"&gt;text&lt;/t&gt; per key.
    /// The text may hold %s placeholders.
    /// </summary>
    public class XmlLanguageDictionary : LanguageDictionary
    {
        private readonly string xml;
        private readonly string md5;
        private string cultureName, localName, englishName, language;

        public XmlLanguageDictionary(string xml, string md5)
        {
            this.xml = xml;
            this.md5 = md5;
            OnLoad();
        }

        public XmlLanguageDictionary(byte[] pack, string md5) : this(Encoding.UTF8.GetString(pack), md5)
        {
        }

        public override string CultureName { get { return cultureName; } }
        public override string LocalName { get { return localName; } }
        public override string EnglishName { get { return englishName; } }
        public override string Language { get { return language; } }

        /// <summary>
        /// With Loc.VerifyMd5 set, a pack whose MD5 differs from the expected one is refused.
        /// </summary>
        protected override void OnLoad()
        {
            if (Loc.VerifyMd5 && AACE.Encryption.MD5.Get(xml) != md5)
                throw new InvalidDataException("Language pack checksum mismatch");

            XElement root = XDocument.Parse(xml).Root;
            cultureName = (string)root.Attribute("culture");
            localName = (string)root.Attribute("local");
            englishName = (string)root.Attribute("english");
            language = (string)root.Attribute("language");
            translationDictionary = root.Elements("t").ToDictionary(t => (string)t.Attribute("k"), t => t.Value);
            Initialized = true;
        }
    }

    public class EmptyDictionary : LanguageDictionary
    {
        public override string CultureName { get { return ""; } }
        public override string LocalName { get { return ""; } }
        public override string EnglishName { get { return ""; } }
        public override string Language { get { return ""; } }

        protected override void OnLoad()
        {
        }
    }

    /// <summary>
    /// The culture that selects LanguageDictionary.Current; the UI culture until set.
    /// </summary>
    public class LanguageContext
    {
        public static readonly LanguageContext Instance = new LanguageContext();

        private CultureInfo culture;

        public CultureInfo Culture
        {
            get { return culture ?? CultureInfo.CurrentUICulture; }
            set { culture = value; }
        }
    }

    public static class StringFormatExtensions
    {
        /// <summary>
        /// string.Format that never throws: a format that does not fit its arguments comes back
        /// with the arguments appended.
        /// </summary>
        public static string SafeFormat(this string format, params object[] args)
        {
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(" ", args ?? new object[0]);
            }
        }
    }
}
