/*
 * Gives one device access to its registry values, its enabled state and the Fusion helper service.
 * Registry values are read in two ways. The direct getters look up the Enum or Class key and
 * return NotFound for a missing value. The WFusion getters all go through ReadRegistryWFusion. It
 * puts the key and value name into a CDXDataContract, sends it as one JSON line over a named pipe
 * and reads one line back, and on any failure it returns a NotFound item. SetEnabledState joins
 * DeviceID and DeviceInstanceID, so both must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Models.CDX;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
// Windows' registry and device manager; on this machine the stand-ins in stubs/.
using DeviceManager = Stubs.SetupApi.DeviceManager;
using Registry = Stubs.Win32.Registry;

namespace IXVEVO.Vision.HW.Cntrl
{
    public interface IControllerProvider
    {
        LoggerEventSvc LogEventSender { get; }
        string DeviceID { get; set; }
        string DeviceInstanceID { get; set; }
        string ClassGUID { get; set; }

        void SetEnabledState(bool newState);
        object GetClassRegistryValue(string classGuid, string subKeyName);
        string GetClassRegistryValueWFusion(string classGuid, string subKeyName);
        object GetDeviceInstanceIDPathRegistryValue(string instancePath, string subKeyName);
        string GetDeviceInstanceIDPathRegistryValueWFusion(string instancePath, string subKeyName);
        PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistry(string instancePath, string subKeyName);
        PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(string instancePath, string subKeyName);
        Task<string> CDXConnectionThroughController(string jsonInputData);
    }

    /// <summary>
    /// Reaches the device's registry keys, the device manager and the Fusion helper service for
    /// the device it holds. A missing registry value reads as InformationalMessage.NotFound.
    /// </summary>
    public class ControllerProvider : IControllerProvider
    {
        /// <summary>
        /// Ends in a backslash so an instance path is appended directly, e.g. giving
        /// ...\Enum\USB\VID_046D&amp;PID_C52B\5&amp;2A6D8E2F&amp;0&amp;3.
        /// </summary>
        private const string EnumKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\";
        private const string ClassKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\";
        /// <summary>
        /// Milliseconds for ConnectAsync; if no server accepts within this time, ConnectAsync
        /// throws TimeoutException.
        /// </summary>
        private const int ConnectTimeoutMilliseconds = 1000;
        private readonly ILogger logOut;

        public ControllerProvider(string logFile)
        {
            logOut = new LoggerEngine(LoggerInfo.Code, logFile, RtnCDevices.Code);
        }

        /// <summary>
        /// The named pipe of the Fusion helper service.
        /// </summary>
        public string PipeName { get; set; } = FusionTags.PipeName;

        public LoggerEventSvc LogEventSender => logOut.EventSender;
        public string DeviceID { get; set; } = string.Empty;
        public string DeviceInstanceID { get; set; } = string.Empty;
        public string ClassGUID { get; set; } = string.Empty;

        /// <summary>
        /// Enables or disables the device named by DeviceID and DeviceInstanceID.
        /// </summary>
        public void SetEnabledState(bool newState)
        {
            // Rebuilds the full path from its two parts, the reverse of Formatting's split:
            // USB\VID_046D&PID_C52B plus 5&2A6D8E2F&0&3 gives
            // USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3; with both parts empty it gives a lone
            // backslash.
            string instanceID = DeviceID + Punctuation.FormatSpace + DeviceInstanceID;
            logOut.Normal(0, string.Format("Setting {0} enabled: {1}", instanceID, newState));
            DeviceManager.SetEnabled(instanceID, newState);
        }

        public object GetClassRegistryValue(string classGuid, string subKeyName)
        {
            // A null from GetValue becomes the NotFound text, so callers never receive null.
            return Registry.GetValue(ClassKey + classGuid, subKeyName, null) ?? InformationalMessage.NotFound;
        }

        public object GetDeviceInstanceIDPathRegistryValue(string instancePath, string subKeyName)
        {
            return Registry.GetValue(EnumKey + instancePath, subKeyName, null) ?? InformationalMessage.NotFound;
        }

        public PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistry(string instancePath, string subKeyName)
        {
            object value = GetDeviceInstanceIDPathRegistryValue(instancePath, subKeyName);
            // Multi-text values become array items holding each element; anything else goes
            // through ToString with its runtime type name, so NotFound gives Type String and an
            // int gives Int32.
            if (value is string[] values)
            {
                return new PropertyItem { Name = subKeyName, Type = CIMTags.StringArrayType, CIMType = CIMTags.CIMStringType, IsArray = true, ValueArray = values };
            }
            return new PropertyItem(subKeyName, value.ToString(), value.GetType().Name, false);
        }

        public string GetClassRegistryValueWFusion(string classGuid, string subKeyName)
        {
            return ReadRegistryWFusion(ClassKey + classGuid, subKeyName).Value;
        }

        public string GetDeviceInstanceIDPathRegistryValueWFusion(string instancePath, string subKeyName)
        {
            return ReadRegistryWFusion(EnumKey + instancePath, subKeyName).Value;
        }

        public PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(string instancePath, string subKeyName)
        {
            return ReadRegistryWFusion(EnumKey + instancePath, subKeyName);
        }

        /// <summary>
        /// Sends one CDX request to the Fusion helper service and returns its reply; throws when
        /// the service does not answer within the connect timeout.
        /// </summary>
        public async Task<string> CDXConnectionThroughController(string jsonInputData)
        {
            using NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            // A TimeoutException from here reaches the caller; ReadRegistryWFusion catches it and
            // returns NotFound.
            await pipe.ConnectAsync(ConnectTimeoutMilliseconds);
            using StreamReader reader = new StreamReader(pipe);
            using StreamWriter writer = new StreamWriter(pipe) { AutoFlush = true };
            // AutoFlush pushes the request line out at once; if the line stayed buffered, the
            // service would never see it and the read below would wait.
            await writer.WriteLineAsync(jsonInputData);
            // A closed stream gives null, which becomes an empty text; deserializing that yields a
            // null contract, so ReadRegistryWFusion fails on it and falls back to NotFound.
            return await reader.ReadLineAsync() ?? Constants.BlankSpace;
        }

        /// <summary>
        /// Asks the Fusion service for a registry value: the request names the value and carries
        /// the key, the reply carries the value. No answer gives NotFound.
        /// </summary>
        private PropertyItem ReadRegistryWFusion(string keyName, string subKeyName)
        {
            // The default result, returned unless a reply with values arrives.
            PropertyItem outValue = new PropertyItem(subKeyName, InformationalMessage.NotFound, CIMTags.StringType, false);
            CDXDataContract request = new CDXDataContract();
            request.CoreData.TaskName = FusionTags.GetRegistryValue;
            // The request carries one DevProp whose Name is the value name and whose only
            // ValueArray element is the full key path.
            request.CoreData.DeviceInfo = new DeviceInfo { DevProperties = new DevProperties { Properties = new List<DevProp> { new DevProp { Name = subKeyName, ValueArray = new List<string> { keyName } } } } };
            try
            {
                CDXDataContract reply = new CDXDataContract();
                // Task.Run lets the awaits inside resume on pool threads instead of needing the
                // blocked caller's context, and GetResult rethrows the original exception rather
                // than an AggregateException.
                reply.Deserialize(Task.Run(() => CDXConnectionThroughController(JsonConvert.SerializeObject(request))).GetAwaiter().GetResult());
                // Single throws unless the reply holds exactly one property, and a reply without
                // DeviceInfo throws NullReferenceException; both fall to the catch.
                DevProp value = reply.CoreData.DeviceInfo.DevProperties.Properties.Single();
                if (value.ValueArray.Count > 0)
                {
                    // Elements are joined with a newline, e.g. ["a","b"] gives "a\nb"; when
                    // IsArray is set, PropertyItem's Value setter splits that text back into the
                    // two elements.
                    outValue = new PropertyItem(subKeyName, string.Join(Punctuation.FormatNewPara, value.ValueArray), value.Type, value.IsArray);
                }
            }
            catch (Exception e)
            {
                // The failure is only logged at Dbg3 level and then swallowed, so callers see
                // NotFound, not an exception.
                logOut.Dbg3(0, "Fusion registry read failed: " + e.Message);
            }
            return outValue;
        }
    }
}
