using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace AACE
{
    public static class EnumParser<T> where T : struct
    {
        /// <summary>
        /// The enum member of that name, case ignored; throws ArgumentException for an unknown name.
        /// </summary>
        public static T Parse(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The member's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attributes = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }
    }
}

namespace AACE.Encryption
{
    public static class MD5
    {
        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text.
        /// </summary>
        public static string Get(string text)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return AACE.Session.ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
            }
        }
    }
}

namespace AACE.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The element at the index, or the default when the index is outside the list.
        /// </summary>
        public static T TryGetValue<T>(this IList<T> list, int index, T defaultValue = default(T))
        {
            if (list == null || index < 0 || index >= list.Count)
                return defaultValue;
            return list[index];
        }
    }
}

namespace AACE.DataTableParser
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the key or overwrites its value.
        /// </summary>
        public static void Set<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
