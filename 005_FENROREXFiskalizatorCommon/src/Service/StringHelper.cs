using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROREX.Fiskalizator.Common.Service
{
    public static class StringHelper
    {
        /// <summary>
        /// Everything before the first '?' is dropped, so a full URL or a bare query both work.
        /// Pairs without '=' are skipped and a value keeps any '=' after the first; a duplicate
        /// key, even differing only in case, makes ToDictionary throw.
        /// </summary>
        public static Dictionary<string, string> ParseQueryString(this string queryString)
        {
            if ( queryString.Contains( "?" ) )
                queryString = queryString.Substring( queryString.IndexOf( "?", StringComparison.Ordinal ) );
            var pairs = queryString.Split( '&' );
            var matches = from item in pairs
                where item.Contains( "=" )
                let parts = item.Split( new[] { '=' }, 2 )
                let key = parts[0].Trim( '?', ' ' )
                let val = parts[1].Trim()
                select new
                {
                    key,
                    val
                };
            var pars = matches.ToDictionary( m => m.key, m => m.val, StringComparer.OrdinalIgnoreCase );
            return pars;
        }
    }
}
