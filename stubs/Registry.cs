// Stand-in for Microsoft.Win32.Registry, which throws off Windows: values live in memory, set and
// read with the same static calls. It has a namespace of its own so that it cannot be mistaken
// for the real type.
using System;
using System.Collections.Concurrent;

namespace Stubs.Win32
{
    public static class Registry
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, object>> Keys = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Null when the key does not exist, defaultValue when the key lacks the value.
        /// </summary>
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            if (!Keys.TryGetValue(keyName, out ConcurrentDictionary<string, object> values))
            {
                return null;
            }
            return values.TryGetValue(valueName ?? string.Empty, out object value) ? value : defaultValue;
        }

        public static void SetValue(string keyName, string valueName, object value)
        {
            Keys.GetOrAdd(keyName, _ => new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase))[valueName ?? string.Empty] = value;
        }
    }
}
