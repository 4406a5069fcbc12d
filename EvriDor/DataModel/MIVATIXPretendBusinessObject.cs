/*
 * Business object whose values live in a string-keyed dictionary and are read and written through
 * ICustomGenericProperties instead of typed properties.
 */
using System.Collections.Generic;
using SQLite;

namespace EvriDor.DataModel
{
    public class MIVATIXPretendBusinessObject : MIVATIXBusinessObject, ICustomGenericProperties
    {
        public object GetGenericValue(string key)
        {
            if (DataFields.ContainsKey(key))
                return DataFields[key];
            else
                return null;
        }

        /// <summary>
        /// Removing first lets the call overwrite an existing key instead of throwing on a
        /// duplicate.
        /// </summary>
        public void SetGenericValue(string key, object val)
        {
            if (DataFields.ContainsKey(key))
                DataFields.Remove(key);
            DataFields.Add(key, val);
        }

        /// <summary>
        /// The copy gets its own dictionary but shares the value objects, so mutable values are
        /// shared between the original and the duplicate.
        /// </summary>
        public override MIVATIXBusinessObject DuplicateObject()
        {
            MIVATIXPretendBusinessObject dup = new MIVATIXPretendBusinessObject();
            foreach (string key in DataFields.Keys)
                dup.DataFields.Add(key, DataFields[key]);
            return dup;
        }

        public Dictionary<string, object> DataFields { get; set; } = new Dictionary<string, object>();
    }
}
