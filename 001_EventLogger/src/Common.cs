using System.Collections.Generic;

namespace EventLogger
{
    internal static class Common
    {
        /// <summary>
        /// The text in pieces of at most chunkSize characters, in order.
        /// </summary>
        public static List<string> SplitIntoChunks(string text, int chunkSize)
        {
            var chunks = new List<string>();
            for (int i = 0; i < text.Length; i += chunkSize)
                chunks.Add(text.Substring(i, System.Math.Min(chunkSize, text.Length - i)));
            return chunks;
        }
    }
}
