// Stand-in for the Fusion helper service, a separate Windows program that the controller reaches
// over a named pipe, one JSON CDX request and one reply per connection. It answers
// GetDeviceProperties from the WMI stand-in's Win32_PnPEntity object whose PNPDeviceID is the
// requested DUID, with the device's own identity, GetDiagnosticTaskList
// from the task names registered here, and GetRegistryValue from the registry stand-in.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Win32;

namespace Stubs.Fusion
{
    public sealed class FusionService : IDisposable
    {
        private readonly ConcurrentDictionary<string, string[]> taskLists = new ConcurrentDictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly string pipeName;

        public FusionService(string pipeName)
        {
            this.pipeName = pipeName;
            NamedPipeServerStream listening = Listen();
            Task.Run(() => Serve(listening));
        }

        /// <summary>
        /// Sets the diagnostic tasks the service lists for a device.
        /// </summary>
        public void RegisterTasks(string duid, params string[] taskNames)
        {
            taskLists[duid] = taskNames;
        }

        public void Dispose()
        {
            stop.Cancel();
        }

        private NamedPipeServerStream Listen()
        {
            return new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        /// <summary>
        /// Answers one caller at a time. The pipe listens from the constructor on, and the next
        /// caller's stream listens before a caller is answered, so no caller finds it missing.
        /// </summary>
        private async Task Serve(NamedPipeServerStream listening)
        {
            while (true)
            {
                using NamedPipeServerStream pipe = listening;
                try
                {
                    await pipe.WaitForConnectionAsync(stop.Token);
                }
                catch (Exception)
                {
                    return;
                }
                listening = Listen();
                try
                {
                    using StreamReader reader = new StreamReader(pipe);
                    using StreamWriter writer = new StreamWriter(pipe) { AutoFlush = true };
                    JObject request = JObject.Parse(await reader.ReadLineAsync(stop.Token) ?? "{}");
                    await writer.WriteLineAsync(Answer(request).ToString(Formatting.None));
                }
                catch (Exception)
                {
                    // A caller that went away or sent no JSON ends only its own connection.
                }
            }
        }

        private JObject Answer(JObject request)
        {
            JObject core = (JObject)request["CoreData"];
            JObject device = (JObject)core["DeviceInfo"];
            switch ((string)core["TaskName"])
            {
                case "GetDeviceProperties":
                    ManagementObject entry = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity").Get()
                        .FirstOrDefault(candidate => string.Equals(candidate["PNPDeviceID"] as string, (string)device["DUID"], StringComparison.OrdinalIgnoreCase));
                    if (entry != null)
                    {
                        device["Type"] = entry["PNPClass"] as string;
                        // The device keeps the identity it asked with; WMI's DeviceID is the full ID.
                        JArray properties = new JArray(entry.Properties.Where(property => property.Value != null && property.Name != "DeviceID").Select(property => Property(property.Name, property.Value)));
                        foreach (string identity in new[] { "DeviceID", "DeviceInstanceID", "DUID" })
                        {
                            properties.Add(Property(identity, (string)device[identity]));
                        }
                        device["DevProperties"] = new JObject { ["Properties"] = properties };
                    }
                    break;
                case "GetDiagnosticTaskList":
                    if (taskLists.TryGetValue((string)device["DUID"], out string[] taskNames))
                    {
                        core["DiagnosticInfo"] = new JObject { ["DiagnosticData"] = new JArray { new JArray(taskNames.Select(task => new JObject { [task] = string.Empty })) } };
                    }
                    break;
                case "GetRegistryValue":
                    JArray asked = (JArray)device["DevProperties"]["Properties"];
                    device["DevProperties"]["Properties"] = new JArray(asked.Select(value => Property((string)value["Name"], Registry.GetValue((string)value["ValueArray"][0], (string)value["Name"], null))));
                    break;
            }
            return request;
        }

        /// <summary>
        /// A property as a DevProp: no value gives no elements.
        /// </summary>
        private static JObject Property(string name, object value)
        {
            string[] values = value is Array elements ? elements.Cast<object>().Select(element => element?.ToString() ?? string.Empty).ToArray()
                : value == null ? Array.Empty<string>() : new[] { value.ToString() };
            return new JObject
            {
                ["Name"] = name,
                ["Type"] = value?.GetType().Name ?? "String",
                ["IsArray"] = value is Array,
                ["ValueArray"] = new JArray(values),
            };
        }
    }
}
