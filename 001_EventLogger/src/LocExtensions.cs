/*
 * String extensions over Loc. Translate localizes by Polish text or, with byKey, by key, and
 * TranslateKey looks up by key. Capitalize upper-cases only the first character and maps null or
 * empty to an empty string. GetLanguage maps "pl" or "en" in any case to a Lang.
 */
using System;

namespace AACE.Localization
{
    public static class LocExtensions
    {
        internal static string Translate(this string str, bool byKey = false)
        {
            if (!byKey)
                return Loc.Localize(str);
            else
                return TranslateKey(str);
        }

        public static string TranslateKey(this string key)
        {
            return Loc.Localize(key, key, true);
        }

        internal static string Capitalize(this string str)
        {
            if (String.IsNullOrEmpty(str))
                return "";
            else
                return Char.ToUpper(str[0]) + str.Substring(1);
        }

        internal static Lang GetLanguage( this string lang)
        {
            // A null string throws here. Every value other than "pl" or "en", including "de",
            // gives Polish.
            switch (lang.ToLower())
            {
                case "pl":
                    return Lang.Pl;
                   
                case "en":
                    return Lang.En;
                
                default:
                    return Lang.Pl; //domyslnie ustawiony jezyk polski
                    
            }            
        }
    }
}
