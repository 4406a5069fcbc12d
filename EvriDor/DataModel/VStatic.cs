using System;
using System.Collections.Generic;

namespace EvriDor.DataModel
{
    //StaticModels are generally pretty hard-coded
    //That means that in the VStatic file, we'll have an
    //instance of each static model floating around
    //that VGoDB can get at easily for static info self-awareness
    public class VStatic
    {
        private static Dictionary<Type, MIVATIXBusinessObject> staticInfoCache;

        /// <summary>
        /// Each type gets one shared instance, created with its parameterless constructor, so any
        /// changes made to it are seen by all callers.
        /// </summary>
        public static MIVATIXBusinessObject For(Type t)
        {
            if (t == null)
                return null;

            if (staticInfoCache == null)
                staticInfoCache = new Dictionary<Type, MIVATIXBusinessObject>();
            if (staticInfoCache.ContainsKey(t))
                return staticInfoCache[t];

            var pretend = (MIVATIXBusinessObject)Activator.CreateInstance(t);
            staticInfoCache.Add(t, pretend);
            return pretend;
        }

        public static MIVATIXBusinessObject For(MIVATIXBusinessObject obj)
        {
            // obj must not be null; GetType is called on it directly.
            return For(obj.GetType());
        }

        public static T For<T>() where T : class
        {
            // Returns null when the cached instance is not a T.
            return For(typeof(T)) as T;
        }
    }
}
