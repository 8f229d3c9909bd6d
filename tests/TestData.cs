/*
 * Gives each test fresh device IDs, DeviceItems that log to one shared file under the temp folder,
 * devices written into the Stubs WMI and registry, and an event recorder. NewPnpDeviceID and
 * NewItem(string) fit together: the ID is the fixed DeviceID, a backslash and an upper-case GUID,
 * and NewItem splits it at the last backslash back into DeviceID and DeviceInstanceID. PutDevice
 * must run before an item is filled or refreshed from WMI, and Listen before the actions whose
 * events are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Utils.Logging;
using Stubs.Win32;

namespace Devices.Tests
{
    /// <summary>
    /// The host's part in the tests: devices put into the WMI and registry stand-ins under IDs of
    /// their own, items logging to a test file, and a record of the events an item raises.
    /// </summary>
    internal static class TestData
    {
        public const string EnumKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\";
        public const string ClassKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\";
        public const string DeviceID = @"USB\VID_046D&PID_C52B";
        public static readonly string LogFile = Path.Combine(Path.GetTempPath(), "devices-tests", "devices.log");

        /// <summary>
        /// Gives DeviceID, a backslash and 32 upper-case hex digits with no dashes, so each call
        /// makes an ID no other test uses.
        /// </summary>
        public static string NewPnpDeviceID() => DeviceID + @"\" + Guid.NewGuid().ToString("N").ToUpper();

        public static DeviceItem NewItem() => new DeviceItem(LogFile);

        public static DeviceItem NewItem(string pnpDeviceID)
        {
            DeviceItem item = NewItem();
            // For USB\VID_046D&PID_C52B\ABC, the device ID is USB\VID_046D&PID_C52B and the
            // instance ID is ABC. An ID with no backslash gives -1, and Substring throws.
            int split = pnpDeviceID.LastIndexOf('\\');
            item.DeviceID = pnpDeviceID.Substring(0, split);
            item.DeviceInstanceID = pnpDeviceID.Substring(split + 1);
            return item;
        }

        /// <summary>
        /// A Win32_PnPEntity in the WMI stand-in, and its DeviceDesc in the registry stand-in.
        /// </summary>
        public static ManagementObject PutDevice(string pnpDeviceID, string status = "OK")
        {
            // Backslashes are doubled because a WMI object path escapes them inside the quoted key
            // value.
            ManagementObject entry = new ManagementObject("Win32_PnPEntity.DeviceID=\"" + pnpDeviceID.Replace(@"\", @"\\") + "\"");
            entry["Caption"] = "USB Audio Device";
            entry["ClassGuid"] = "{4d36e96c-e325-11ce-bfc1-08002be10318}";
            entry["ConfigManagerErrorCode"] = 0u;
            entry["Description"] = "USB Audio Device";
            entry["DeviceID"] = pnpDeviceID;
            entry["ErrorDescription"] = null;
            // Two hardware IDs with the revision one first, the order the Fusion test expects.
            entry["HardwareID"] = new[] { DeviceID + "&REV_1201", DeviceID };
            entry["Name"] = "USB Audio Device";
            entry["PNPClass"] = "Media";
            entry["PNPDeviceID"] = pnpDeviceID;
            entry["Service"] = "usbaudio";
            entry["Status"] = status;
            // Writes the entry into the WMI table that the fill and refresh jobs read.
            entry.Put();
            // DeviceDesc differs from the entry's Name, so the tests can tell a name read from the
            // registry.
            Registry.SetValue(EnumKey + pnpDeviceID, "DeviceDesc", "Speakers");
            return entry;
        }

        /// <summary>
        /// The list keeps filling in event order for as long as the handlers stay attached, and
        /// each entry is tagged with the event kind.
        /// </summary>
        public static List<(string Kind, LogItem Item)> Listen(IDeviceItem item)
        {
            List<(string, LogItem)> seen = new List<(string, LogItem)>();
            item.LogEventSender.Result += (sender, e) => seen.Add(("Result", e.ResultItem));
            item.LogEventSender.Notify += (sender, e) => seen.Add(("Notify", e.ResultItem));
            item.LogEventSender.Warning += (sender, e) => seen.Add(("Warning", e.ResultItem));
            item.LogEventSender.Error += (sender, e) => seen.Add(("Error", e.ResultItem));
            return seen;
        }
    }
}
