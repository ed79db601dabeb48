/*
 * Static localization layer. InitializeLang builds XmlLanguageDictionary tables from embedded
 * language packs: Polish as the natural table, and English or Polish as the current one. Localize
 * translates a text by finding the Polish entry whose value matches it, or whose key matches when
 * searching by key, and then returning the current table's value for that key. Until
 * initialization, CurrentLang reports Polish and localizing a control does nothing. The WinForms
 * part walks a control tree recursively and prefers a non-empty string Tag as the lookup key.
 * Helpers read and write Language.cfg in registered langpack directories, translate unit
 * abbreviations and record literals to a file.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Resources ;
using System;
using System.Threading;

namespace AACE.Localization
{
    public static class Loc
    {
        /// <summary>
        /// NaturalTranslation is the Polish reference whose values are matched against source text;
        /// CurrentTranslation supplies the output for the matched key.
        /// </summary>
        private static LanguageDictionary NaturalTranslation;
        private static LanguageDictionary CurrentTranslation;
        
        private static List<string> LangpackDirs;

        /// <summary>
        /// Set once by InitializeLang; after that, later initialization calls return without
        /// changing anything.
        /// </summary>
        private static bool Initialized = false;

        /// <summary>
        /// Switches only the calling thread, and only when English is selected and the machine
        /// culture is pl-PL; for example, en-US with English selected is left as it is.
        /// </summary>
        public static void AdjustApplicationCulture()
        {
            if (CurrentLang == Lang.En)
            {
                if (CultureInfo.CurrentCulture.Name.ToString() == "pl-PL")
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-GB");
                }
            }
        }

        /// <summary>
        /// Hashes the whole file and returns the digest as lowercase hex; "x2" pads each byte to
        /// two digits, so the result is always 32 characters long.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(file);
            file.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Polish returns the unit unchanged. English and German map the known Polish
        /// abbreviations, and unknown units become "pcs." or "Stück". Any other language returns
        /// "szt.".
        /// </summary>
        public static string TraslateUnit(string unit, double quantity)
        {
            
           
            if (CurrentLang == Lang.Pl)
                return unit;
            else if (CurrentLang == Lang.En)
            {
                switch (unit)
                {
                    case "szt":
                        // The comparison is exact, so 1.0 gives "pc." while 0.5 or 2 give "pcs.";
                        // the German branch never varies by quantity.
                        if (quantity == 1d || quantity  == -1d)
                        return "pc.";
                        else 
                        return "pcs.";
                    case "pary":
                        return "pairs";
                    case "kpl":
                        return "set.";
                    case "opak":
                        return "pack.";
                    case "m":
                        return "m.";
                    case "kg":
                        return "kg.";
                    default:
                        return "pcs.";

                }
            }
            else if (CurrentLang == Lang.De) 
            {
                switch (unit)
                {
                    case "szt":
                        return "Stück";
                   case "pary":
                        return "Paar";
                    case "kpl":
                        return "Set";
                    case "opak":
                        return "Verpack.";
                    case "m":
                        return "m.";
                    case "kg":
                        return "kg.";
                    default:
                        return "Stück";

                }
            
            }
            else return "szt.";
        }

        /// <summary>
        /// An empty path means recording is off, so AppendLiteral returns at once; Literals mirrors
        /// the file's lines so each literal is written only once.
        /// </summary>
        private static string LiteralsFile = "";
        private static List<string> Literals = new List<string>();

        public static string WhiteSpace = " ";
        public static bool VerifyMd5 = false;

        /// <summary>
        /// Loads the existing lines first, so literals already in the file are not appended again;
        /// until this is called, AppendLiteral does nothing.
        /// </summary>
        public static void SetLiteralsFile(string p)
        {
          
            Literals = File.ReadAllLines(p).ToList();
            LiteralsFile = p;
        }

        public static void AppendLiteral(string lit)
        {
            if (LiteralsFile == "") return;
            if (Literals.Contains(lit))
                return;
            Literals.Add(lit);
            // Each literal is written with a trailing newline, which matches how ReadAllLines
            // splits the file when it is loaded again.
            File.AppendAllText(LiteralsFile, lit + Environment.NewLine);
        }

        private static Lang currentLang = Lang.Undefined;
        /// <summary>
        /// Reports Polish before initialization and when the stored language is Undefined, so
        /// callers never see Undefined here.
        /// </summary>
        public static Lang CurrentLang
        {
          get
            {
             if (!Initialized) return Lang.Pl;
             if (currentLang == Lang.Undefined) return Lang.Pl;
                return currentLang;
            }
        }

        /// <summary>
        /// Uses the current culture's month names, so AdjustApplicationCulture affects the result;
        /// iMonth must be between 1 and 13, or DateTimeFormatInfo throws.
        /// </summary>
        public static string GetMonthName(int iMonth)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(iMonth);
        }
        /// <summary>
        /// The list is created on first use; the same directory added twice is written to twice by
        /// WriteLanguageToCfg.
        /// </summary>
        public static void AddLangpackDir(string dir)
        {
            if (LangpackDirs == null)
                LangpackDirs = new List<string>();
            LangpackDirs.Add(dir);
        }

        /// <summary>
        /// The trimmed file must be exactly one of the accepted forms. Full names are
        /// case-sensitive, while two-letter codes match in any case: "LANG=EN;" gives En but
        /// "lang=english;" gives Undefined. A read failure, such as a missing file, also gives
        /// Undefined.
        /// </summary>
        public static Lang ReadLanguageFromCfg(string FileName)
        {
            try
            {
                string text = File.ReadAllText(FileName).Trim();
                if (string.IsNullOrEmpty(text)) text = "";
                if (text == "Lang=Polish;") return Lang.Pl;
                if (text == "Lang=English;") return Lang.En;
                if (text == "Lang=German;") return Lang.De;
                if (text.ToLower() == "lang=pl;") return Lang.Pl;
                if (text.ToLower() == "lang=en;") return Lang.En;
                if (text.ToLower() == "lang=de;") return Lang.De;
                return Lang.Undefined;
            }
            catch (Exception ex)
            {
                return Lang.Undefined;
            }

        }

        /// <summary>
        /// Writes the lowercase code form that ReadLanguageFromCfg accepts, but only overwrites
        /// Language.cfg files that already exist. For a language other than Pl, En or De, the text
        /// written is empty.
        /// </summary>
        public static Lang WriteLanguageToCfg(Lang lang)
        {
            try
            {
                string text = string.Empty;
                if (lang == Lang.Pl) text = "lang=pl;";
                if (lang == Lang.En) text = "lang=en;";
                if (lang == Lang.De) text = "lang=de;";

                // If AddLangpackDir was never called, LangpackDirs is null, the loop throws, and
                // the outer catch returns Undefined; a failure in one directory is swallowed and
                // the loop moves on.
                foreach (var item in LangpackDirs)
                {
                    try
                    {
                        if (File.Exists(item + "\\Language.cfg"))
                        {
                            File.WriteAllText(item + "\\Language.cfg", text);
                }

                    }
                    catch (Exception ex)
                    {

                    }
                }

                // Returns the requested language even when no file existed to be written.
                return lang;
            }
            catch (Exception ex)
            {
                return Lang.Undefined;
            }
        }

            /// <summary>
            /// Passes any failure from building the tables on to the caller.
            /// </summary>
            public static void Initialize(Lang pLanguage)
            {
               
                try
                {
                    InitializeLang(pLanguage);
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }

            private static void InitializeLang(Lang pLanguage)
            {
                // The first successful call fixes the language; a later call asking for another
                // language is ignored.
                if (Initialized) return;

                 NaturalTranslation = new XmlLanguageDictionary(EventLogger.Properties.Resources.pol_langpack, "47ca1a75d58dc9164aef266649e095b7");
                 // The same key goes into both tables so that Localize resolves it in either
                 // language; Dictionary.Add throws if the table already holds the key.
                 NaturalTranslation.Translation.Add("WystawfaktureVATBig", "Wystaw fakturę VAT");

                 if (pLanguage == Lang.En)
                   {
                       CurrentTranslation = new XmlLanguageDictionary(EventLogger.Properties.Resources.eng_langpack, "65dc05dd59718e649e80b10356dacceb");
                       CurrentTranslation.Translation.Add("WystawfaktureVATBig", "Issue Vat invoice");
                   }

                 // Any other language, German included, has no pack of its own and uses Polish.
                 else
                 {
                     CurrentTranslation = new XmlLanguageDictionary(EventLogger.Properties.Resources.pol_langpack, "47ca1a75d58dc9164aef266649e095b7");
                     CurrentTranslation.Translation.Add("WystawfaktureVATBig", "Wystaw fakturę VAT");
                 }
              

                // The language and the flag are set last, so if loading a pack throws, Initialized
                // stays false and a later call can try again.
                currentLang = pLanguage;
                Initialized = true;
            }

        /// <summary>
        /// An extension on any object, but only Control instances are translated, together with all
        /// their children; anything else, null included, is ignored.
        /// </summary>
        public static void Localize(this object obj)
        {
            if (!Initialized) return;
            if (obj == null)
            {
                return;
            }

            if (obj is Control)
            {
                TranslateWinFormsObject(obj as Control);
            }
        }

        /// <summary>
        /// Non-Polish languages always get the singular "pc." here, whatever the quantity.
        /// </summary>
        public static string CommonUnitDefinition()
        {
            if (CurrentLang == Lang.Pl)
                return "szt.";
            else return "pc.";
        }

        public static string UnitDefiniotion(double quantity)
        {
            if (CurrentLang == Lang.Pl)
                return "szt.";
            else if (quantity == 1d || quantity == -1d)
                return "pc.";
            else return "pcs.";
          
        }

        /// <summary>
        /// Searches by Polish text, with the key also serving as the default value.
        /// </summary>
        internal static string Localize(string key)
        {
            return Localize(key, key, false);
        }

        /// <summary>
        /// Turns each "%s" into numbered composite-format placeholders so that String.Format can
        /// fill them. For example, "Found %s of %s" splits into "Found ", " of " and "", and
        /// becomes "Found {0} of {1}"; the last piece gets no placeholder.
        /// </summary>
        public static string ReplacePercentS(string input)
        {
            if (!input.Contains("%s")) return input;
            string result = "";
            int index = 0;
            List<string> split = input.Split(new string[] { "%s" }, StringSplitOptions.None).ToList();
            foreach (var str in split)
            {
                if ((index < split.Count - 1 && split.Count > 1) ||
                    ((index < split.Count) && split.Count == 1))
                    result = result + str + '{' + (index++).ToString() + '}';
                else result = result + str;
            }
            return result;
        }

        /// <summary>
        /// Returns the input unchanged while either table is missing, and returns an empty string
        /// for an empty key.
        /// </summary>
        public static string Localize(string key, string defaultValue, bool searchBykey = false)
        {
          
            
            if (NaturalTranslation == null || NaturalTranslation.Translation == null)
                return key;

            if (CurrentTranslation == null || CurrentTranslation.Translation == null)
                return key;

            string value = null;
            string ending = "";
            
            
            if (String.IsNullOrEmpty(key)) return "";
                
            // Polish text is already the source, so no lookup is done; lookups by key still go
            // through the tables, because keys differ from the displayed text.
            if (CurrentLang == Lang.Pl && !searchBykey)
                return ReplacePercentS(key);
                
            // One trailing ':' or '.' is removed before the lookup and added back to the result,
            // so "Zapisz:" is looked up as "Zapisz" and the translation is returned with ":" at
            // the end.
            if (key.EndsWith(":") || key.EndsWith("."))
            {
                ending = key.Substring(key.Length - 1, 1);
                key = key.Substring(0, key.Length - 1);
                ending.ToString();
            }
               
            // look up in current language
            if (searchBykey)
            {
                 // A linear scan for the key in the Polish table; a key missing there falls
                 // through and comes back untranslated.
                 foreach (var pair in NaturalTranslation.Translation)
                 {
                     if (pair.Key == key)
                     {
                         // A key known in Polish but absent from the current table returns the
                         // input text with its ending, not an empty or missing value.
                         if (!CurrentTranslation.Translation.Keys.Contains(pair.Key))
                             return ReplacePercentS(key + ending);

                         value = CurrentTranslation.Translation[pair.Key] + ending;
                         return ReplacePercentS(value);
                     }
                 }
            }
            else
            {
                // The first Polish entry enumerated whose value equals the text decides the key;
                // texts shared by several keys resolve to that one.
                foreach (var pair in NaturalTranslation.Translation)
                {
                    if (pair.Value == key)
                    {
                        if (!CurrentTranslation.Translation.Keys.Contains(pair.Key))
                            return ReplacePercentS(key + ending);

                        value = CurrentTranslation.Translation[pair.Key] + ending;
                        return ReplacePercentS(value);
                    }
                }
            }

            // With no match, the original text comes back with its ending restored and any "%s"
            // converted.
            return ReplacePercentS(key + ending);
        }

        #region WinForms

        /// <summary>
        /// The foreach casts each top-level item to ToolStripMenuItem. Only one level of drop-down
        /// items is visited.
        /// </summary>
        private static void TranslateWinFormsMenuStrip(MenuStrip obj)
        {
            foreach (ToolStripMenuItem item in obj.Items)
            {
               item.Text = LocExtensions.Translate(item.Text);
                
                foreach (var subItem in item.DropDownItems.OfType<ToolStripItem>())
                {
                    if (subItem.Tag is string && !string.IsNullOrEmpty(subItem.Tag as string))
                    {
                        subItem.Text = Localize(subItem.Tag.ToString(), subItem.Text,true);
                    }
                    else
                       subItem.Text = LocExtensions.Translate(subItem.Text);

                    // Whichever way a subitem was translated, its resulting text goes through text
                    // translation once more.
                    subItem.Text = LocExtensions.Translate(subItem.Text);
                }
            }
        }

        /// <summary>
        /// A WebBrowser is skipped together with everything inside it. For other controls, the Text
        /// is translated first, then the type-specific items, and then each child control
        /// recursively.
        /// </summary>
        private static void TranslateWinFormsObject(Control obj)
        {
            if (obj is WebBrowser)
                return;
            
            if (obj.Text != null)
            {
                if (obj.Tag is string && !string.IsNullOrEmpty(obj.Tag as string))
                {
                    obj.Text = Localize(obj.Tag.ToString(), obj.Text, true);
                }
                else
                    obj.Text = Localize(obj.Text.ToString(), obj.Text);
           
            }
                
            if (obj is MenuStrip)
            {
                TranslateWinFormsMenuStrip(obj as MenuStrip);
            }

            // MenuStrip derives from ToolStrip, so a menu strip's top-level items are also handled
            // by this block after the menu pass.
            if (obj is ToolStrip)
            {

                foreach (ToolStripItem item in (obj as ToolStrip).Items)
                {
                    if (item.Tag is string && !string.IsNullOrEmpty(item.Tag as string))
                    {
                        item.Text = Localize(item.Tag.ToString(), item.Text, true);
                    }
                    else
                        item.Text = LocExtensions.Translate(item.Text);
                }
            }

            if (obj is ListView)
            {
                ListView lv = obj as ListView;
                foreach (ColumnHeader item in lv.Columns)
                {
                    if (item.Tag is string && !string.IsNullOrEmpty(item.Tag as string))
                    {
                        item.Text = Localize(item.Tag.ToString(), item.Text, true);
                    }
                    else
                        item.Text = LocExtensions.Translate(item.Text);
                }
            }

            if (obj is DataGridView)
            {
                var dataGridView=obj as DataGridView ;
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    if (column.Tag is string && !string.IsNullOrEmpty(column.Tag as string))
                    {
                        column.HeaderText = Localize(column.Tag.ToString(), column.HeaderText, true);
                    }
                    else
                        column.HeaderText = LocExtensions.Translate(column.HeaderText);
                }
            }

            if (obj is ComboBox)
            {
                ComboBox combo = obj as ComboBox;

                // Bound lists are skipped because their items come from the data source. Unbound
                // items are replaced by their translated ToString text, so the item objects become
                // plain strings.
                if (combo.DataSource == null)
                {
                    for (int i = 0; i < combo.Items.Count; i++)
                    {

                        combo.Items[i] = (object)LocExtensions.Translate(combo.Items[i].ToString());
                    }
                }
            }

            if (obj is CheckedListBox)
            {
                CheckedListBox combo = obj as CheckedListBox ;

                // Data-bound items are left alone, as for combo boxes.
                if (combo.DataSource == null)
                    for (int i = 0; i < combo.Items.Count; i++)
                    {

                        combo.Items[i] = (object)LocExtensions.Translate(combo.Items[i].ToString());
                    }
            }

            // Recursion reaches nested panels and containers; menus and grids get their item
            // handling wherever they sit in the tree.
            foreach (Control control in obj.Controls)
            {
                TranslateWinFormsObject(control);
            }
        }

        #endregion
    }
}
