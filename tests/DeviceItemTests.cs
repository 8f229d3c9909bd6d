/*
 * Exercises DeviceItem through its properties and RunAction commands, which return LogItems whose
 * Data is an ActionReturn holding a status text and, where relevant, a result. Tests cover
 * identity and typed property storage, COPY, CLEAR, OVERWRITE, UPDATEDATA and GETDICTIONARY, and
 * round-trips through dictionary, JSON and CDX forms. They also cover type classification from PnP
 * class, service and name, and the USB controller lookup in a DeviceList. Each test starts from
 * items built by TestData.NewItem.
 */
using System.Collections.Generic;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.Models.CDX;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Xunit;

namespace Devices.Tests
{
    public class DeviceItemTests
    {
        [Fact]
        public void IdentityAndTypedProperties()
        {
            DeviceItem item = TestData.NewItem();
            item.DeviceID = @"USB\VID_046D&PID_C52B";
            // DUID stays empty until both parts are known. Once the instance ID is set, it becomes
            // DeviceID, a backslash and DeviceInstanceID.
            Assert.Equal(string.Empty, item.DUID);
            item.DeviceInstanceID = "5&2A6D8E2F&0&3";
            Assert.Equal(@"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3", item.DUID);

            // Stored with the UInt32 type, so reading it back gives the number 4711u rather than
            // the text "4711".
            item.SetProperty(DeviceTags.DevInst, "4711", DeviceTags.UInt32Type);
            item.SetPropertyArray("HardwareID", new[] { "a", "b" });
            item.SetProperty("Model", "K400", "String");
            // The second set replaces the first; the test expects the text "K270" back even though
            // it was set with type UInt32.
            item.SetProperty("Model", "K270", "UInt32");

            Assert.Equal(4711u, item.GetProperty(DeviceTags.DevInst));
            Assert.Equal(4711u, item.DevInst);
            // The handle reads as IntPtr.Zero until it is assigned.
            Assert.Equal(System.IntPtr.Zero, item.DevHandle);
            item.DevHandle = new System.IntPtr(42);
            Assert.Equal(new System.IntPtr(42), item.DevHandle);
            Assert.Equal(new[] { "a", "b" }, item.GetProperty("HardwareID"));
            Assert.Equal(new[] { "a", "b" }, item.HardwareIDs);
            Assert.Equal("K270", item.GetProperty("Model"));
            Assert.True(item.PropertyExists("Model"));
            Assert.False(item.PropertyExists("SerialNumber"));
            // A property that was never set reads as an empty string rather than null or an
            // exception.
            Assert.Equal(string.Empty, item.GetProperty("SerialNumber"));
        }

        [Fact]
        public void CopyTakesEveryPropertyAndHeaderAndClearEmptiesTheItem()
        {
            DeviceItem source = TestData.NewItem(@"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3");
            source.Status = "OK";
            source.ParentIDList = new[] { "p1", "p2" };
            source.Path = @"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3";
            source.ClassName = "Win32_PnPEntity";
            DeviceItem target = TestData.NewItem();

            LogItem copied = target.RunAction("COPY", source);
            // Changing the source after the copy checks that the target keeps its own value.
            source.Status = "Error";

            // The success and failure return codes differ, and the test fixes their exact text.
            Assert.Equal("800000", copied.ReturnCode);
            Assert.Equal(ServiceDebugger.SuccessText, ((ActionReturn)copied.Data).actionStatus);
            Assert.Equal(source.DUID, target.DUID);
            Assert.Equal("OK", target.Status);
            Assert.Equal(new[] { "p1", "p2" }, target.ParentIDList);
            Assert.Equal(source.Path, target.Path);
            Assert.Equal("Win32_PnPEntity", target.ClassName);

            LogItem cleared = target.RunAction("CLEAR", null);
            Assert.Equal(ServiceDebugger.SuccessText, ((ActionReturn)cleared.Data).actionStatus);
            Assert.Equal(string.Empty, target.DeviceID);
            Assert.Equal(string.Empty, target.Status);

            // COPY with no source reports a failure at Error severity instead of throwing.
            LogItem failed = target.RunAction("COPY", null);
            Assert.Equal(LogSeverity.Error, failed.Severity);
            Assert.Equal("910000", failed.ReturnCode);
            Assert.Equal(ServiceDebugger.FailureText, ((ActionReturn)failed.Data).actionStatus);
        }

        /// <summary>
        /// Both items share one DUID. The incoming item has an empty Description and a NotFound
        /// Manufacturer, which the tests expect to be ignored, plus different Status, ParentIDList,
        /// Model and Path values.
        /// </summary>
        private static (DeviceItem Local, DeviceItem InComing) OverwritePair()
        {
            DeviceItem local = TestData.NewItem(@"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3");
            local.Status = "OK";
            local.Description = "Local description";
            local.Manufacturer = "Local maker";
            local.ParentIDList = new[] { "local parent" };
            DeviceItem inComing = TestData.NewItem(@"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3");
            inComing.Status = "Error";
            inComing.Description = string.Empty;
            inComing.Manufacturer = InformationalMessage.NotFound;
            inComing.ParentIDList = new[] { "incoming parent" };
            inComing.Model = "K400";
            inComing.Path = "incoming path";
            return (local, inComing);
        }

        [Fact]
        public void OverwriteAndUpdateDataTakeRealValuesOnly()
        {
            (DeviceItem local, DeviceItem inComing) = OverwritePair();
            // OVERWRITE takes Status, Model, Path and the CurrentController instance from the
            // incoming item. It keeps the local Description and Manufacturer, whose incoming
            // values are empty or NotFound, and keeps the local ParentIDList.
            Assert.Equal(ServiceDebugger.SuccessText, ((ActionReturn)local.RunAction("OVERWRITE", inComing).Data).actionStatus);
            Assert.Equal("Error", local.Status);
            Assert.Equal("K400", local.Model);
            Assert.Equal("Local description", local.Description);
            Assert.Equal("Local maker", local.Manufacturer);
            Assert.Equal(new[] { "local parent" }, local.ParentIDList);
            Assert.Equal("incoming path", local.Path);
            Assert.Same(inComing.CurrentController, local.CurrentController);

            (local, inComing) = OverwritePair();
            // UPDATEDATA differs from OVERWRITE in two ways: it takes the incoming ParentIDList,
            // and it keeps the item's own CurrentController.
            local.RunAction("UPDATEDATA", inComing);
            Assert.Equal("Error", local.Status);
            Assert.Equal("K400", local.Model);
            Assert.Equal("Local description", local.Description);
            Assert.Equal("Local maker", local.Manufacturer);
            Assert.Equal(new[] { "incoming parent" }, local.ParentIDList);
            Assert.NotSame(inComing.CurrentController, local.CurrentController);
        }

        [Fact]
        public void DictionaryDataReadBackGivesTheSameArrays()
        {
            // Array values use indexed keys. CompatibleID.3 follows a gap after .1, and the test
            // expects only .0 and .1 to be read, so reading stops at the first missing index.
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                ["IsClass"] = "False", ["IsInstance"] = "True", ["IsSingleton"] = "False", ["ClassName"] = "Win32_PnPEntity",
                ["DeviceID"] = @"USB\VID_046D&PID_C52B", ["DeviceInstanceID"] = "5&2A6D8E2F&0&3", ["Status"] = "OK",
                ["HardwareID.0"] = @"USB\VID_046D&PID_C52B&REV_1201", ["HardwareID.1"] = @"USB\VID_046D&PID_C52B",
                ["CompatibleID.0"] = @"USB\Class_03", ["CompatibleID.1"] = @"USB\Class_03&SubClass_01", ["CompatibleID.3"] = "ignored",
                ["ChildIDList.0"] = "child", ["ParentIDList.0"] = "parent",
            };
            DeviceItem first = TestData.NewItem();
            first.ParseAndFillFromDictionaryData(data);

            // The GETDICTIONARY result is filled into a fresh item to show that the dictionary
            // form carries arrays, lists and path flags back unchanged.
            IDictionary<string, string> dictionary = (IDictionary<string, string>)((ActionReturn)first.RunAction("GETDICTIONARY", null).Data).data;
            DeviceItem second = TestData.NewItem();
            second.ParseAndFillFromDictionaryData(dictionary);

            Assert.Equal(new[] { @"USB\Class_03", @"USB\Class_03&SubClass_01" }, first.CompatibleIDs);
            Assert.Equal(first.CompatibleIDs, second.CompatibleIDs);
            Assert.Equal(first.HardwareIDs, second.HardwareIDs);
            Assert.Equal(new[] { "child" }, second.ChildIDList);
            Assert.Equal(new[] { "parent" }, second.ParentIDList);
            Assert.Equal("OK", second.Status);
            Assert.Equal("5&2A6D8E2F&0&3", second.DeviceInstanceID);
            Assert.True(second.DeviceProperties.IsInstance);
        }

        /// <summary>
        /// The rows show how the service and name decide the type. MEDIA with usbaudio is Audio,
        /// but Media with another service is Unknown. USBGraphics with an IGFX device ID is
        /// integrated graphics under UsbHub and external under usbaudio.
        /// </summary>
        [Theory]
        [InlineData("Monitor", "", "", "", DeviceTypes.Monitor)]
        [InlineData("HIDClass", "", "FIDO Security Key", "", DeviceTypes.HIDFIDO)]
        [InlineData("HIDClass", "", "USB Input Device", "", DeviceTypes.HID)]
        [InlineData("MEDIA", "usbaudio", "", "", DeviceTypes.Audio)]
        [InlineData("Media", "someservice", "", "", DeviceTypes.Unknown)]
        [InlineData("USBGraphics", "UsbHub", "", @"USB\IGFX_1", DeviceTypes.IntegratedGraphics)]
        [InlineData("USBGraphics", "usbaudio", "", @"USB\IGFX_1", DeviceTypes.ExternalGraphics)]
        [InlineData("USB", "usbccgp", "", "", DeviceTypes.USBHub)]
        [InlineData("USB", "dgfx", "", @"USB\IGFX_1", DeviceTypes.IntegratedGraphics)]
        [InlineData("USBProperty", "usbxhci", "", "", DeviceTypes.USBC)]
        [InlineData("USBProperty", "", "Composite Hub Controller", "", DeviceTypes.USBCompositeHUB)]
        [InlineData("USBProperty", "", "Type-C Controller", "", DeviceTypes.USBC)]
        [InlineData("USBProperty", "", "Billboard Device", "", DeviceTypes.Audio)]
        [InlineData("USBProperty", "", "Wireless Receiver", "", DeviceTypes.USBProp)]
        [InlineData("Volume", "", "", "", DeviceTypes.Unknown)]
        public void SetInitialTypeClassifiesByClassServiceAndName(string pnpClass, string service, string name, string deviceID, string expected)
        {
            IDeviceItem item = TestData.NewItem();
            item.PNPClass = pnpClass;
            item.Service = service;
            item.Name = name;
            item.DeviceID = deviceID;

            item.SetInitialType();
            Assert.Equal(expected, item.Type);

            // With the argument "code name", the test expects Unassigned whatever the class,
            // service and name are.
            item.SetInitialType("code name");
            Assert.Equal(DeviceTypes.Unassigned, item.Type);
        }

        [Fact]
        public void JsonAndCdxModelsCarryIdentityAndPropertiesBack()
        {
            DeviceItem item = TestData.NewItem(@"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3");
            item.Name = "Receiver";
            item.Type = DeviceTypes.USBProp;
            item.PortID = "3";
            item.HardwareIDs = new[] { "a", "b" };
            item.Manufacturer = InformationalMessage.NotFound;

            // The JSON model leaves out DeviceID and any property whose value is NotFound, such as
            // Manufacturer here.
            DeviceDataModel model = item.ConvertToJsonModel();
            Assert.Equal(item.DUID, model.DUID);
            Assert.Equal(DeviceTypes.USBProp, model.DeviceType);
            Assert.Contains("RunAction", model.Methods);
            Assert.Equal(new[] { "a", "b" }, model.DeviceProperties["HardwareID"]);
            Assert.False(model.DeviceProperties.ContainsKey("DeviceID"));
            Assert.False(model.DeviceProperties.ContainsKey("Manufacturer"));

            CDXDataContract contract = RoundTrip(item.ConvertToCDXModel());
            DeviceItem back = TestData.NewItem();
            back.FillPropertiesFromCDXDataContract(contract);

            Assert.Equal(item.DeviceID, back.DeviceID);
            Assert.Equal(item.DeviceInstanceID, back.DeviceInstanceID);
            Assert.Equal(item.DUID, back.DUID);
            Assert.Equal("Receiver", back.Name);
            Assert.Equal(DeviceTypes.USBProp, back.Type);
            Assert.Equal("3", back.PortID);
            Assert.Equal(new[] { "a", "b" }, back.GetProperty("HardwareID"));
            // A NotFound value is not carried through the CDX form, so the property does not exist
            // on the rebuilt item.
            Assert.False(back.PropertyExists("Manufacturer"));
        }

        /// <summary>
        /// Serializes with Newtonsoft.Json and deserializes into a new contract, so the test reads
        /// only what survives the JSON form.
        /// </summary>
        private static CDXDataContract RoundTrip(CDXDataContract contract)
        {
            CDXDataContract outValue = new CDXDataContract();
            outValue.Deserialize(Newtonsoft.Json.JsonConvert.SerializeObject(contract));
            return outValue;
        }

        [Fact]
        public void UsbControllerIndexIsTheFirstUsbPropDeviceNamingASubDevice()
        {
            DeviceItem hub = TestData.NewItem(@"USB\VID_0BDA&PID_5411\1");
            hub.Type = DeviceTypes.USBHub;
            DeviceItem controller = TestData.NewItem(@"USB\VID_0BDA&PID_5411&MI_02\2");
            controller.Type = DeviceTypes.USBProp;
            DeviceList list = new DeviceList();
            list.Add(hub);
            list.Add(controller);

            // The ID is matched regardless of case, giving index 1, the controller's position in
            // the list. The hub at index 0 is not counted, and an ID that matches nothing gives
            // -1.
            Assert.Equal(1, hub.GetUSBControllerIndexLocatedInThisDevice(list, new[] { "vid_0bda&pid_5411" }));
            Assert.Equal(-1, hub.GetUSBControllerIndexLocatedInThisDevice(list, new[] { "VID_FFFF" }));
        }

        [Fact]
        public void UnknownCommandFails()
        {
            // Lower-case "copy" is not recognized, since the commands are matched by case; COPY
            // itself succeeds above.
            LogItem result = TestData.NewItem().RunAction("copy", null);

            // An unknown command reports the component "***UNKNOWN***", Error severity and the
            // failure code, and its ActionReturn has no type.
            Assert.Equal("***UNKNOWN***", result.Component);
            Assert.Equal(LogSeverity.Error, result.Severity);
            Assert.Equal("910000", result.ReturnCode);
            ActionReturn data = (ActionReturn)result.Data;
            Assert.Equal(ServiceDebugger.FailureText, data.actionStatus);
            Assert.Null(data.type);
        }
    }
}
