/*
 * Lists the keys held in a MemoryCache by reading its non-public EntriesCollection property
 * through a delegate that reflection binds once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Caching.Memory;

namespace Melravia.PureAccess.ADPod.Common.Extensions
{
    public static class MemoryCacheExtensions
    {
        /// <summary>
        /// Bound during type initialization, so if the property is missing, the
        /// InvalidOperationException surfaces as a TypeInitializationException on first use.
        /// </summary>
        private static readonly Func<MemoryCache, Object> GetEntriesCollection = Delegate.CreateDelegate(
            typeof(Func<MemoryCache, Object>),
            typeof(MemoryCache)
            .GetProperty("EntriesCollection", BindingFlags.NonPublic | BindingFlags.Instance)?
            .GetGetMethod(nonPublic: true) ?? throw new InvalidOperationException(),
            throwOnBindFailure: true) as Func<MemoryCache, Object>;

        /// <summary>
        /// Works only when the cache is a MemoryCache whose entries collection is an IDictionary;
        /// any other type fails one of the casts.
        /// </summary>
        private static IEnumerable GetKeys(this IMemoryCache memoryCache) =>
            ((IDictionary)GetEntriesCollection((MemoryCache)memoryCache)).Keys;

        /// <summary>
        /// OfType drops keys that are not of type T, so GetKeys&lt;string&gt; skips every
        /// non-string key.
        /// </summary>
        public static IEnumerable<T> GetKeys<T>(this IMemoryCache memoryCache) => GetKeys(memoryCache).OfType<T>();
    }
}
