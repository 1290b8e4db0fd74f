/*
 * Extends Dictionary so a null key can be used: its value is kept in a separate field, because the
 * base Dictionary rejects null keys. The new indexer, ContainsKey and TryGetValue send null to
 * that field and every other key to the base. These members hide the base ones, so calls made
 * through a Dictionary<K,V> reference bypass them.
 */
namespace QuataVik.Utils
{
    using QuataVik.Utils;
    using System.Collections.Generic;
     
    public class NullableDictionary<K, V> : Dictionary<K, V> where K : class
    {

        private object mNullKeyValue;


        public new V this[K item]
        {
            get
            {
                if (item != null)
                    return base[item];
                // A never-set null key reads as default(V) instead of throwing. A null key counts
                // as present only while its stored value is non-null, and that value is not
                // included in Count.
                if (mNullKeyValue == null)
                    return default(V);
                return (V)mNullKeyValue;
            }
            set
            {
                if (item == null)
                {
                    mNullKeyValue = value;
                    return;
                }
                base[item] = value;
            }
        }

        public bool ContainsKey(K pKeyValue)
        {
            if (pKeyValue == null)
            {
                return !(this.mNullKeyValue == null);
            }
            else
            {
                return base.ContainsKey(pKeyValue);
            }
        }

        public bool TryGetValue(K pKey, out V pValue)
        {
            if (!ContainsKey(pKey))
            {
                pValue = default(V);
                return false;
            }
            pValue = this[pKey];
            return true;
        }


    }

}
