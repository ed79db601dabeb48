/*
 * Public key fields stored as plain strings, with the key's date parsed from kid.
 */
using System;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    public class PublicKey
    {
        public string kty;
        public string n;
        public string e;
        public string alg;
        public string kid;

        /// <summary>
        /// kid must contain an underscore; the part before it is used as the date, and in the part
        /// after it dashes become colons, so 10-30-00 becomes 10:30:00.
        /// </summary>
        public DateTime date
        {
            get
            {
                var dateString = kid.Split('_');
                return DateTime.Parse(string.Format("{0} {1}", dateString[0], dateString[1].Replace("-", ":")));
            }
        }
    }
}
