/*
 * Maps each type to a dictionary from property name to an entry. Each entry pairs a source
 * property with the target properties that depend on it. The map is static and shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Tordedex.Oase.Data {
    public class LogicalPropertyCacheEntry {
        public PropertyInfo Source;
        /// <summary>
        /// Targets starts empty and is filled by whoever builds the entry.
        /// </summary>
        public List<PropertyInfo> Targets;

        public LogicalPropertyCacheEntry(PropertyInfo source) {
            Source = source;
            Targets = new List<PropertyInfo>();
        }
    }

    public static class LogicalPropertyCache {
        private static readonly Dictionary<Type, Dictionary<string, LogicalPropertyCacheEntry>> CacheEntryMap = new Dictionary<Type, Dictionary<string, LogicalPropertyCacheEntry>>();

        public static bool Contains(Type type) {
            return CacheEntryMap.ContainsKey(type);
        }

        public static Dictionary<string, LogicalPropertyCacheEntry> Get(Type type) {
            // Returns null for a type that was never added.
            return Contains(type) ? CacheEntryMap[type] : null;
        }

        public static void Add(Type type, Dictionary<string, LogicalPropertyCacheEntry> entries) {
            // The first map added for a type is kept, and later Add calls for that type are
            // ignored.
            if (Contains(type)) return;
            CacheEntryMap.Add(type, entries);
        }

        public static void Remove(Type type) {
            // Removing a type that is absent does nothing.
            if (!Contains(type)) return;
            CacheEntryMap.Remove(type);
        }
    }
}
