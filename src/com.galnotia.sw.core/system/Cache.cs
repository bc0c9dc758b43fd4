/*
 * Keeps one value per type for the whole process, in a thread-safe dictionary keyed by the generic
 * type argument.
 */
using System;
using System.Collections.Concurrent;

namespace com.galnotia.sw.core.system
{
    /// <summary>
    /// Cache in memory for the process: one value a type
    /// </summary>
    public static class Cache
    {
        public static class Keys
        {
            private static readonly ConcurrentDictionary<Type, object> Values = new ConcurrentDictionary<Type, object>();

            public static void Add<T>(T Value)
            {
                Values[typeof(T)] = Value;
            }

            public static T Get<T>()
            {
                // A type never added yields default(T), e.g. null for classes.
                return Values.TryGetValue(typeof(T), out object Value) ? (T)Value : default(T);
            }
        }
    }
}
