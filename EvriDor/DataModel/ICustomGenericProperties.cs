/*
 * Declares string-keyed get and set access to an object's values.
 */
using System;

namespace EvriDor.DataModel
{
    public interface ICustomGenericProperties
    {
        Object GetGenericValue(String key);
        void SetGenericValue(String key, Object val);
    }
}
