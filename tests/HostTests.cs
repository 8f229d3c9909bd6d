/*
 * Drives DeviceItem through its host-facing jobs against the Stubs WMI, registry, SetupApi and
 * Fusion classes. These jobs are filling from a Win32_PnPEntity, refreshing from the WMI table,
 * reading registry keys, running RunAction commands, talking to a FusionService pipe and writing
 * the log file. Each test puts its device under a fresh GUID-based PNP ID from TestData, so
 * entries of different tests sit under different keys in the shared registry and WMI classes.
 * Events the item raises are captured with TestData.Listen and checked by kind, message and
 * payload type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using IXVEVO.Vision.HW.Cntrl;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Models.CDX;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Stubs.Fusion;
using Stubs.SetupApi;
using Stubs.Win32;
using Xunit;

namespace Devices.Tests
{
    /// <summary>
    /// Jobs that reach WMI, the registry, the device manager and the Fusion service through the
    /// stand-ins, and what the item reports to its host.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void FillFromWmiSplitsTheIdsAndReadsTheRestFromTheRegistry()
        {
            string pnpDeviceID = TestData.NewPnpDeviceID();
            ManagementObject entry = TestData.PutDevice(pnpDeviceID);
            // Manufacturer is set only in the registry and not on the WMI entry, so the assertion
            // on it shows that both fill paths read the Enum key.
            Registry.SetValue(TestData.EnumKey + pnpDeviceID, "Manufacturer", "Logitech");

            DeviceItem fromWmi = TestData.NewItem();
            fromWmi.ParseAndFillFromCIMData(entry);
            // The constructor taking ItemProperties of the same entry must give the same results
            // as ParseAndFillFromCIMData.
            DeviceItem fromProperties = new DeviceItem(new ItemProperties(entry), TestData.LogFile);

            foreach (DeviceItem item in new[] { fromWmi, fromProperties })
            {
                Assert.Equal(TestData.DeviceID, item.DeviceID);
                // The instance ID is what follows the device ID and its backslash, the GUID part
                // made by NewPnpDeviceID.
                Assert.Equal(pnpDeviceID.Substring(TestData.DeviceID.Length + 1), item.DeviceInstanceID);
                Assert.Equal(pnpDeviceID, item.DUID);
                Assert.Equal(pnpDeviceID, item.Path);
                // Speakers is the registry DeviceDesc written by PutDevice, not the entry's Name
                // USB Audio Device.
                Assert.Equal("Speakers", item.Name);
                Assert.Equal("Logitech", item.Manufacturer);
                Assert.Equal(0u, item.GetProperty("ConfigManagerErrorCode"));
                // The entry has no compatible IDs, so the single element is
                // InformationalMessage.NotFound.
                Assert.Equal(InformationalMessage.NotFound, item.CompatibleIDs.Single());
                // Filled items start with an empty value, while an item never filled reads False,
                // as asserted after the loop.
                Assert.Equal(string.Empty, item.FirmwareUpdateAvailable);
                item.FirmwareUpdateAvailable = "True";
                Assert.Equal("True", item.FirmwareUpdateAvailable);
                Assert.Equal("USB Audio Device", item.Caption);
            }
            Assert.Equal(false.ToString(), TestData.NewItem().FirmwareUpdateAvailable);

            // Refilling overwrites a locally changed Status with the entry's OK and keeps the same
            // DUID.
            fromWmi.Status = "Stale";
            fromWmi.ParseAndFillFromCIMData(entry);
            Assert.Equal(pnpDeviceID, fromWmi.DUID);
            Assert.Equal("OK", fromWmi.Status);
        }

        [Fact]
        public void ResetAndFillFindsTheTableEntryOfTheTwoIds()
        {
            string pnpDeviceID = TestData.NewPnpDeviceID();
            TestData.PutDevice(pnpDeviceID);
            TestData.PutDevice(TestData.NewPnpDeviceID());
            // The item is built from the lower-case PNP ID, so the table lookup must ignore case.
            // A second device is put first so the lookup must pick the right one of two.
            DeviceItem item = TestData.NewItem(pnpDeviceID.ToLower());
            string deviceInstanceID = item.DeviceInstanceID;
            DeviceList list = new DeviceList();
            list.Add(item);

            // After the refresh PNPDeviceID holds the table's exact-case value, while the split
            // IDs only compare equal ignoring case.
            Assert.True(item.ResetAndFillAllDeviceProperties());
            Assert.Equal("OK", item.Status);
            Assert.Equal("Speakers", item.Name);
            Assert.Equal(pnpDeviceID, item.PNPDeviceID);
            Assert.Equal(TestData.DeviceID, item.DeviceID, ignoreCase: true);
            Assert.Equal(deviceInstanceID, item.DeviceInstanceID, ignoreCase: true);
            Assert.Equal(pnpDeviceID, item.DUID, ignoreCase: true);
            // The list still finds the item by the upper-case DUID.
            Assert.Same(item, list.GetByDUID(pnpDeviceID));

            // A fresh ID never put into the table: the refresh returns false and Status stays
            // empty.
            DeviceItem absent = TestData.NewItem(TestData.NewPnpDeviceID());
            Assert.False(absent.ResetAndFillAllDeviceProperties());
            Assert.Equal(string.Empty, absent.Status);
            // An item with no IDs at all also fails.
            Assert.False(TestData.NewItem().ResetAndFillAllDeviceProperties());
        }

        [Fact]
        public void ToggleTakesTheTableStatusAndReportsHealthAndResult()
        {
            string pnpDeviceID = TestData.NewPnpDeviceID();
            ManagementObject entry = TestData.PutDevice(pnpDeviceID);
            DeviceItem item = TestData.NewItem();
            item.ParseAndFillFromCIMData(entry);
            List<(string Kind, LogItem Item)> seen = TestData.Listen(item);
            // The entry fields change after the first fill, so TOGGLE must read the table again to
            // see them.
            entry["Status"] = "Error";
            entry["ConfigManagerErrorCode"] = 22u;
            entry["ErrorDescription"] = "Unknown";
            entry["HardwareID"] = new[] { "new" };

            // TOGGLE itself returns success text even though the device now has a problem, and
            // health goes out through events.
            Assert.Equal(ServiceDebugger.SuccessText, item.RunAction("TOGGLE", null).LogMessage);

            Assert.Equal("Error", item.Status);
            // The uint 22 is read back from the property set as the string "22".
            Assert.Equal("22", item.DeviceProperties.GetValueByName("ConfigManagerErrorCode"));
            Assert.Equal(new[] { "new" }, item.HardwareIDs);
            // ErrorDescription becomes OperationResult.Problem, not the entry's text Unknown.
            Assert.Equal(OperationResult.Problem, item.ErrorDescription);
            // Two Result events are raised. The first carries the Problem message, and each
            // carries a DeviceDataModel.
            Assert.Equal(new[] { "Result", "Result" }, seen.Select(e => e.Kind));
            Assert.Equal(OperationResult.Problem, seen[0].Item.LogMessage);
            Assert.All(seen, e => Assert.IsType<DeviceDataModel>(e.Item.Data));
        }

        [Fact]
        public void HealthReportsOkUnresponsiveAndProblem()
        {
            DeviceItem item = TestData.NewItem(TestData.NewPnpDeviceID());
            List<(string Kind, LogItem Item)> seen = TestData.Listen(item);

            // Status OK gives a Result with DeviceOk.
            item.Status = "OK";
            Assert.Equal(ServiceDebugger.SuccessText, item.RunAction("HEALTH", null).LogMessage);
            // Status Unknown with an empty ConfigManagerErrorCode gives a Warning with
            // Unresponsive.
            item.Status = "Unknown";
            item.SetProperty(DeviceTags.ConfigManagerErrorCode, string.Empty, "String");
            item.RunAction("HEALTH", null);
            // Status Error gives a Result with Problem, and the item's own ErrorDescription is
            // overwritten with that message.
            item.Status = "Error";
            item.ErrorDescription = "unknown";
            item.RunAction("HEALTH", null);

            Assert.Equal(new[] { "Result", "Warning", "Result" }, seen.Select(e => e.Kind));
            Assert.Equal(new[] { OperationResult.DeviceOk, OperationResult.Unresponsive, OperationResult.Problem }, seen.Select(e => e.Item.LogMessage));
            Assert.Equal(item.DUID, ((DeviceDataModel)seen[0].Item.Data).DUID);
            Assert.Equal(OperationResult.Problem, item.ErrorDescription);
        }

        [Fact]
        public void RegistryReadsUseTheClassKeyAndTheInstanceKey()
        {
            string pnpDeviceID = TestData.NewPnpDeviceID();
            // The braced GUID names the subkey under the Class key, and ClassGuid in the instance
            // key points at it, so Class is read as Media.
            string classGuid = "{" + Guid.NewGuid() + "}";
            Registry.SetValue(TestData.ClassKey + classGuid, "Class", "Media");
            Registry.SetValue(TestData.EnumKey + pnpDeviceID, "ClassGuid", classGuid);
            Registry.SetValue(TestData.EnumKey + pnpDeviceID, "HardwareID", new[] { "a", "b" });
            Registry.SetValue(TestData.EnumKey + pnpDeviceID, "Service", "usbaudio");
            Registry.SetValue(TestData.EnumKey + pnpDeviceID, "DeviceDesc", "Speakers");
            DeviceItem item = TestData.NewItem(pnpDeviceID);
            // Path is set to the PNP ID so that the instance key written above belongs to this
            // item. The unknown item below does the same with a key never written and gets false.
            item.Path = pnpDeviceID;

            Assert.True(item.CollectDataFromRegistryOnly());
            Assert.Equal(classGuid, item.ClassGUID);
            Assert.Equal(new[] { "a", "b" }, item.HardwareIDs);
            Assert.Equal("usbaudio", item.Service);
            Assert.Equal("Speakers", item.Name);

            // GETFROMREGISTRY reads the class key and DEVICEINSTANCEIDPATH the instance key. A
            // missing value gives NotFound in the ActionReturn data.
            Assert.Equal("Media", ((ActionReturn)item.RunAction("GETFROMREGISTRY", "Class").Data).data);
            Assert.Equal("usbaudio", ((ActionReturn)item.RunAction("DEVICEINSTANCEIDPATH", "Service").Data).data);
            Assert.Equal(InformationalMessage.NotFound, ((ActionReturn)item.RunAction("DEVICEINSTANCEIDPATH", "Mfg").Data).data);
            // The PROPERTY form returns a PropertyItem, which keeps a multi-string value as an
            // array.
            PropertyItem hardware = (PropertyItem)((ActionReturn)item.RunAction("DEVICEINSTANCEIDPATHPROPERTY", "HardwareID").Data).data;
            Assert.True(hardware.IsArray);
            Assert.Equal(new[] { "a", "b" }, hardware.ValueArray);

            DeviceItem unknown = TestData.NewItem(TestData.NewPnpDeviceID());
            unknown.Path = unknown.DUID;
            Assert.False(unknown.CollectDataFromRegistryOnly());
        }

        [Fact]
        public void NotifySendsTheFieldsItIsGiven()
        {
            DeviceItem item = TestData.NewItem(TestData.NewPnpDeviceID());
            item.EventRecipient = "Dashboard";
            List<(string Kind, LogItem Item)> seen = TestData.Listen(item);

            // NOTIFY takes a single string, a string array or a list holding message ID, category
            // type and message. Missing fields become empty strings, as the CategoryType and
            // Message assertions show.
            item.RunAction("NOTIFY", "Speaker");
            item.RunAction("NOTIFY", new[] { "Speaker", "Alert" });
            item.RunAction("NOTIFY", new List<object> { "Speaker", "Alert", "Volume test ready" });
            // A trailing null fourth element is accepted, and Done is still sent.
            LogItem result = item.RunAction("NOTIFY", new List<object> { "Speaker", "Alert", "Done", null });

            // Each call raises one Notify event whose payload is a CDXDataContract, and the
            // recipient comes from EventRecipient.
            UIRender[] sent = seen.Select(e => ((CDXDataContract)e.Item.Data).CoreData.UIRendering).ToArray();
            Assert.All(seen, e => Assert.Equal("Notify", e.Kind));
            Assert.All(sent, ui => Assert.Equal("Dashboard", ui.Recipient));
            Assert.All(sent, ui => Assert.Equal("Speaker", ui.MessageID));
            Assert.Equal(new[] { string.Empty, "Alert", "Alert", "Alert" }, sent.Select(ui => ui.CategoryType));
            Assert.Equal(new[] { string.Empty, string.Empty, "Volume test ready", "Done" }, sent.Select(ui => ui.Message));
            Assert.Equal(item.DUID, ((CDXDataContract)seen[0].Item.Data).CoreData.DeviceInfo.DUID);
            Assert.Equal(ServiceDebugger.SuccessText, result.LogMessage);
        }

        [Fact]
        public void NotifyPutsUiPayloadsIntoTheContract()
        {
            DeviceItem item = TestData.NewItem(TestData.NewPnpDeviceID());
            List<(string Kind, LogItem Item)> seen = TestData.Listen(item);
            // A fourth field holding a serialized UIRender has its Message land in the sent
            // UIRendering.
            string render = Newtonsoft.Json.JsonConvert.SerializeObject(new UIRender { MessageID = "Prompt", Message = "Press a key" });
            // A fourth field holding UiDisplayData has its entries become UIRendering.Parameters.
            string display = "{\"UiDisplayData\":[{\"ActionName\":\"Retry\",\"Label\":\"Try again\",\"DataValues\":[\"1\"]}]}";

            item.RunAction("NOTIFY", new[] { "Speaker", "Notify", "x", render });
            item.RunAction("NOTIFY", new[] { "Speaker", "Notify", "x", display });
            // A CoreData passed to SendNotification keeps its own UIRendering.
            item.SendNotification("Speaker", "Notify", "x", new CoreData { UIRendering = new UIRender { MessageID = "Core" } });

            CoreData[] sent = seen.Select(e => ((CDXDataContract)e.Item.Data).CoreData).ToArray();
            Assert.Equal("Press a key", sent[0].UIRendering.Message);
            Assert.Equal("Retry", sent[1].UIRendering.Parameters.Single().ActionName);
            Assert.Equal(new[] { "1" }, sent[1].UIRendering.Parameters.Single().DataValues);
            Assert.Equal("Core", sent[2].UIRendering.MessageID);
        }

        [Fact]
        public void SetEnabledChangesTheDeviceManagerStateAndANameAloneFails()
        {
            string pnpDeviceID = TestData.NewPnpDeviceID();
            DeviceItem item = TestData.NewItem(pnpDeviceID);

            // The name and the value are joined by a bar in one string.
            Assert.Equal(ServiceDebugger.SuccessText, item.RunAction("SET", "Enabled|false").LogMessage);
            Assert.False(DeviceManager.IsEnabled(pnpDeviceID));

            // A name without a value gives Error severity and FailureText and leaves the device
            // state unchanged.
            LogItem nameOnly = item.RunAction("SET", new[] { "Enabled" });
            Assert.Equal(LogSeverity.Error, nameOnly.Severity);
            Assert.Equal(ServiceDebugger.FailureText, ((ActionReturn)nameOnly.Data).actionStatus);
            Assert.False(DeviceManager.IsEnabled(pnpDeviceID));

            // A name and a bool given in a list turn the device back on.
            item.RunAction("SET", new List<object> { "Enabled", true });
            Assert.True(DeviceManager.IsEnabled(pnpDeviceID));
        }

        [Fact]
        public void FusionServiceGivesPropertiesTasksAndRegistryValues()
        {
            // Each run gets a pipe name of its own, so its service does not meet those of other
            // runs.
            string pipeName = "devices-tests-" + Guid.NewGuid().ToString("N");
            string pnpDeviceID = TestData.NewPnpDeviceID();
            TestData.PutDevice(pnpDeviceID);
            Registry.SetValue(TestData.ClassKey + "{4d36e96c-e325-11ce-bfc1-08002be10318}", "Class", "Media");
            using FusionService service = new FusionService(pipeName);
            service.RegisterTasks(pnpDeviceID, "Speaker test", "Microphone test");
            DeviceItem item = TestData.NewItem(pnpDeviceID);
            item.Path = pnpDeviceID;
            // Stale and a local Model are set to show that the refresh overwrites Status and drops
            // Model.
            item.Status = "Stale";
            item.Model = "Local only";
            ((ControllerProvider)item.CurrentController).PipeName = pipeName;

            item.GetDeviceProperties(false, true);

            Assert.Equal("OK", item.Status);
            Assert.Equal("Media", item.Type);
            Assert.Equal(pnpDeviceID, item.DUID);
            Assert.False(item.PropertyExists("Model"));
            // The HardwareID property holds the IDs joined with Punctuation.FormatNewPara, while
            // HardwareIDs keeps them as an array in entry order.
            Assert.Equal(TestData.DeviceID + "&REV_1201" + Punctuation.FormatNewPara + TestData.DeviceID, item.DeviceProperties.GetValueByName("HardwareID"));
            Assert.Equal(new[] { TestData.DeviceID + "&REV_1201", TestData.DeviceID }, item.HardwareIDs);
            // With true the task list comes from the service; with false it comes back empty here.
            Assert.Equal(new[] { "Speaker test", "Microphone test" }, item.GetDeviceTaskList(true));
            Assert.Equal("Speakers", item.GetDeviceInstanceIDPathRegistryValueWFusion("DeviceDesc"));
            Assert.Equal(InformationalMessage.NotFound, item.GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion("Mfg").Value);
            Assert.Equal("Media", item.GetClassRegistryValueWFusion("Class"));
            Assert.Empty(item.GetDeviceTaskList(false));

            ((ControllerProvider)item.CurrentController).PipeName = pipeName + "-none";
            item.GetDeviceProperties(false, true);
            Assert.Equal("OK", item.Status);
            Assert.Empty(item.GetDeviceTaskList(true));
            Assert.Equal(InformationalMessage.NotFound, item.GetDeviceInstanceIDPathRegistryValueWFusion("DeviceDesc"));
        }

        [Fact]
        public void SendResultOutAnswersInTheFormatOfTheLastResult()
        {
            DeviceItem item = TestData.NewItem(TestData.NewPnpDeviceID());
            item.PortID = "2";
            List<(string Kind, LogItem Item)> seen = TestData.Listen(item);

            // Before any notification, SendResultOut sends a DeviceDataModel.
            item.SendResultOut(null);
            item.SendNotification("Speaker");
            // After a notification, whose Notify event is seen[1], SendResultOut sends a
            // CDXDataContract instead, with PortID carried as a single-value property.
            item.SendResultOut(null);

            DeviceDataModel model = (DeviceDataModel)seen[0].Item.Data;
            Assert.Equal(("Result", typeof(DeviceDataModel)), (seen[0].Kind, seen[0].Item.DataType));
            Assert.Equal("2", model.PortID);
            CDXDataContract contract = (CDXDataContract)seen[2].Item.Data;
            Assert.Equal(("Result", typeof(CDXDataContract)), (seen[2].Kind, seen[2].Item.DataType));
            Assert.Equal(item.DUID, contract.CoreData.DeviceInfo.DUID);
            Assert.Equal("2", contract.CoreData.DeviceInfo.DevProperties.Properties.Single(p => p.Name == "PortID").ValueArray.Single());
        }

        [Fact]
        public void ProgressFromTheControllerIsForwardedAndKept()
        {
            DeviceItem item = TestData.NewItem();
            LogItem forwarded = null;
            item.LogEventSender.PercentageUpdate += (sender, e) => forwarded = e.ResultItem;

            // A percentage update raised on the controller's sender is forwarded on the item's
            // sender and kept in ResultItem.
            item.CurrentController.LogEventSender.OnPercentageUpdate(new LoggerEventArgs(new LogItem { PercentComplete = 40 }));

            Assert.Equal(40, forwarded.PercentComplete);
            Assert.Equal(40, item.ResultItem.PercentComplete);
        }

        [Fact]
        public void TheLogFileHoldsWhatADeviceLogged()
        {
            // A new file name under the temp folder, so the text read back can only come from this
            // item.
            string logFile = Path.Combine(Path.GetTempPath(), "devices-tests", Guid.NewGuid() + ".log");
            DeviceItem item = new DeviceItem(logFile);

            item.RunAction("CLEAR", null);

            // Running an action writes DeviceText.ActionRunMessage formatted with the action's
            // name.
            Assert.Contains(string.Format(DeviceText.ActionRunMessage, "CLEAR"), File.ReadAllText(logFile));
        }
    }
}
