// Stand-in for the Windows device manager (SetupAPI's enable and disable of a device): it records
// the enabled state of each device instance ID. A device never changed counts as enabled.
using System;
using System.Collections.Concurrent;

namespace Stubs.SetupApi
{
    public static class DeviceManager
    {
        private static readonly ConcurrentDictionary<string, bool> EnabledStates = new ConcurrentDictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public static void SetEnabled(string deviceInstanceID, bool enabled)
        {
            EnabledStates[deviceInstanceID] = enabled;
        }

        public static bool IsEnabled(string deviceInstanceID)
        {
            return !EnabledStates.TryGetValue(deviceInstanceID, out bool enabled) || enabled;
        }
    }
}
