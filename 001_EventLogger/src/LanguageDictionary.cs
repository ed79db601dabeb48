/*
 * Abstract base for per-culture translation tables, with a static registry that maps a CultureInfo
 * to one dictionary. GetDictionary looks a culture up and returns a single shared EmptyDictionary
 * for a null or unregistered culture. RegisterDictionary keeps the first dictionary given for a
 * culture and ignores later ones and null arguments. Subclasses supply the culture names and fill
 * translationDictionary, which Translation exposes. Current resolves through LanguageContext's
 * culture and Natural through pl-PL.
 */
using System.Globalization;

namespace AACE.Localization
{
    public abstract class LanguageDictionary
    {
        public abstract string CultureName { get; }
        public abstract string LocalName { get; }
        public abstract string EnglishName { get; }
        
        public abstract string Language { get; }
        protected abstract void OnLoad();
        
        public static LanguageDictionary GetDictionary(CultureInfo cultureInfo)
        {
            if (cultureInfo == null) return emptyDictionary;

            if (registeredDictionaries.ContainsKey(cultureInfo))
            {
                LanguageDictionary dictionary = registeredDictionaries[cultureInfo];
                return dictionary;
            }

            return emptyDictionary;
        }

        public static void RegisterDictionary(CultureInfo cultureInfo, LanguageDictionary dictionary)
        {
            if (cultureInfo == null || dictionary == null) return;
            // A duplicate culture is ignored rather than replacing the registered dictionary, so
            // Add never throws here.
            if (!registeredDictionaries.ContainsKey(cultureInfo))
            {
                registeredDictionaries.Add(cultureInfo, dictionary);
            }
        }        

        protected LanguageDictionary()
        {
        }

        #region Properties

        public CultureInfo Culture
        {
            get { return CultureInfo.GetCultureInfo(CultureName); }
        }
        
        protected System.Collections.Generic.Dictionary<string,string> translationDictionary;

        /// <summary>
        /// While translationDictionary is null, each read returns a new empty dictionary, so
        /// entries added through it then are not kept.
        /// </summary>
        public System.Collections.Generic.Dictionary<string,string> Translation
        {
            get
            {               
                if(translationDictionary==null)
                   return new System.Collections.Generic.Dictionary<string, string>();
                else
                    return translationDictionary;
            }
        }

        private static readonly System.Collections.Generic.Dictionary<CultureInfo, LanguageDictionary> registeredDictionaries = new System.Collections.Generic.Dictionary<CultureInfo, LanguageDictionary>();
        private static readonly EmptyDictionary emptyDictionary = new EmptyDictionary();
        public bool Initialized = false;

        public static LanguageDictionary Current
        {
            get
            {
                return GetDictionary(LanguageContext.Instance.Culture);
            }
        }

        public static LanguageDictionary Natural //podstawowy jezyk polski
        {
            get
            {
                // A new pl-PL CultureInfo finds a registered entry only if a dictionary was
                // registered under an equal culture.
                return GetDictionary(new CultureInfo("pl-PL"));
            }
        }
        public void Load()
        {
           
        }
        #endregion
    }
}
