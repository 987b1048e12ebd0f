using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BaseLib
{
    public static class Extensions
    {
        /// <summary>
        /// u16 length in chars, then UTF-16 chars; characters past maxChars are read and dropped.
        /// </summary>
        public static string ReadUnicodeLengthString(this BinaryReader reader, int maxChars)
        {
            int length = reader.ReadUInt16();
            StringBuilder sb = new StringBuilder(System.Math.Min(length, maxChars));
            for (int i = 0; i < length; i++)
            {
                char c = (char)reader.ReadUInt16();
                if (i < maxChars)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A new Hashtable with only the string keys (empty for a null receiver).
        /// </summary>
        public static Hashtable StripToStringKeys(this IDictionary original)
        {
            Hashtable target = new Hashtable();
            if (original != null)
            {
                foreach (DictionaryEntry entry in original)
                {
                    if (entry.Key is string)
                        target[entry.Key] = entry.Value;
                }
            }
            return target;
        }

        /// <summary>
        /// Adds or overwrites every entry of addHash.
        /// </summary>
        public static void Merge(this IDictionary target, IDictionary addHash)
        {
            if (addHash == null || target == null || target.Equals(addHash))
                return;
            foreach (object key in addHash.Keys)
                target[key] = addHash[key];
        }

        public static void StripKeysWithNullValues(this IDictionary original)
        {
            if (original == null)
                return;
            List<object> keys = new List<object>();
            foreach (DictionaryEntry entry in original)
            {
                if (entry.Value == null)
                    keys.Add(entry.Key);
            }
            foreach (object key in keys)
                original.Remove(key);
        }
    }
}
