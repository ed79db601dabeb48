/*
 * Holds a list of PublicKey entries in a single public field named keys.
 */
using System.Collections.Generic;

namespace FENROREX.Fiskalizator.Common.Certificate
{
    public class KeySet
    {
        public List<PublicKey> keys;
    }
}
