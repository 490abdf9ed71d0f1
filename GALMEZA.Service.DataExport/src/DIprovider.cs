/*
 * Resolves services by type through Getter, which must be assigned before any call.
 */
using GALMEZA.Service.DataExport;
using System;

namespace GALMEZA.Service.DataExport
{
    public static class DIprovider
    {
        public static Func<Type, object> Getter;

        public static T GetService<T>() => (T)Getter.Invoke(typeof(T));
    }
}
