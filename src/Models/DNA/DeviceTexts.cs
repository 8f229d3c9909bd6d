/*
 * Holds the texts the device code matches on and logs with. DeviceTags are property and registry
 * value names; ItemProperties looks them up with ordinal ==, so case and spelling must match WMI
 * exactly. DeviceText holds string.Format templates for log lines, DeviceTypeText holds
 * lower-cased match texts and two log templates, and DeviceTypes holds capitalised type names.
 * Several constants share one value, so different names reach the same entry. Changing a value
 * here changes which WMI or registry entry is found, not only a label.
 */
namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// Property names. What WMI reports keeps its Win32_PnPEntity name; a tag that names the same
    /// property as Devices.PropertyKeys has the same value. The *Type tags are the C# type names
    /// that PropertyItem.Type holds.
    /// </summary>
    public static class DeviceTags
    {
        public const string Caption = "Caption";
        /// <summary>
        /// Keeps WMI's own casing, ClassGuid, as the example writes it; because lookups use ==, a
        /// value of ClassGUID would find nothing and GetValueByName would return an empty text.
        /// </summary>
        public const string ClassGUID = "ClassGuid";
        public const string ClassInstaller32 = "ClassInstaller32";
        public const string ClassName = "ClassName";
        public const string CompatibleID = "CompatibleID";
        public const string ConfigFlags = "ConfigFlags";
        /// <summary>
        /// WMI gives this as a UInt32, so an item read through ItemProperties gets Type UInt32 and
        /// ReturnAsType returns it as a number.
        /// </summary>
        public const string ConfigManagerErrorCode = "ConfigManagerErrorCode";
        public const string ConnectionPort = "ConnectionPort";
        public const string CreationClassName = "CreationClassName";
        public const string DUID = "DUID";
        public const string Description = "Description";
        /// <summary>
        /// Same value as DevDataChildIDList, so SetPropertyValueByName or GetValueByName through
        /// either tag reaches one and the same entry.
        /// </summary>
        public const string DevChildrenIDList = "ChildIDList";
        public const string DevDataChildIDList = "ChildIDList";
        /// <summary>
        /// DevDataParentIDList and DevParentIDList both hold ParentIDList and so name one property.
        /// </summary>
        public const string DevDataParentIDList = "ParentIDList";
        public const string DevParentIDList = "ParentIDList";
        public const string DevHandle = "DevHandle";
        public const string DevInst = "DevInst";
        /// <summary>
        /// Same value as RegistryDeviceName; the example writes this value under the Enum key, and
        /// ControllerProvider reads it there using the PNPDeviceID as instance path.
        /// </summary>
        public const string DeviceDesc = "DeviceDesc";
        /// <summary>
        /// The value is Name, so this tag finds WMI's Name property; the Description property has
        /// its own tag.
        /// </summary>
        public const string DeviceDescription = "Name";
        /// <summary>
        /// In the example's WMI entries this holds the full path, which
        /// Formatting.CollectOnlyDeviceID would cut to USB\VID_046D&amp;PID_C52B.
        /// </summary>
        public const string DeviceID = "DeviceID";
        public const string DeviceInstanceID = "DeviceInstanceID";
        public const string DeviceName = "DeviceName";
        public const string DockDUID = "DockDUID";
        public const string Enabled = "Enabled";
        public const string ErrorControl = "ErrorControl";
        public const string ErrorDescription = "ErrorDescription";
        /// <summary>
        /// From here on several tags differ from their values, e.g. FirmwareAvailable is
        /// FirmwareUpdateAvailable and HubPath is USB_Path; the value is what gets stored and
        /// matched.
        /// </summary>
        public const string FirmwareAvailable = "FirmwareUpdateAvailable";
        public const string FirmwareVersion = "FWVersion";
        public const string FriendlyName = "FriendlyName";
        public const string HardwareID = "HardwareID";
        public const string HubPath = "USB_Path";
        /// <summary>
        /// IsClass, IsInstance, IsSingleton, NamespacePath, RelativePath and Server are
        /// ItemProperties header fields taken from the WMI path, not list entries, so
        /// GetValueByName with these names gives an empty text unless such a property was added.
        /// </summary>
        public const string IsClass = "IsClass";
        public const string IsInstance = "IsInstance";
        public const string IsSingleton = "IsSingleton";
        public const string LocationInformation = "LocationInfo";
        public const string Manufacturer = "Manufacturer";
        public const string Model = "Model";
        public const string NamespacePath = "NamespacePath";
        public const string PNPClass = "PNPClass";
        /// <summary>
        /// When a property of this name exists, ItemProperties copies its value into Path;
        /// otherwise Path stays PathNotFound.
        /// </summary>
        public const string PNPDeviceID = "PNPDeviceID";
        public const string ParentDevice = "ParentID";
        public const string ParentHubIndex = "ParentHubIndex";
        /// <summary>
        /// Path is likewise a header field, filled from PNPDeviceID rather than from a property of
        /// this name.
        /// </summary>
        public const string Path = "Path";
        public const string PortId = "PortID";
        public const string ProblemCode = "ProblemCode";
        /// <summary>
        /// The registry value that names a device when nothing else has named it.
        /// </summary>
        public const string RegistryDeviceName = "DeviceDesc";
        public const string RelativePath = "RelativePath";
        public const string SerialNumber = "SerialNumber";
        public const string Server = "Server";
        public const string Service = "Service";
        public const string Status = "Status";
        public const string SubItemOf = "Subitem_Of";
        public const string SystemCreationClassName = "SystemCreationClassName";
        public const string SystemName = "SystemName";
        public const string Type = "Type";
        public const string Url = "ImageURL";
        /// <summary>
        /// Compared in ReturnAsType with Type, which ItemProperties sets from the value's runtime
        /// name: 0u gives UInt32 and a Value of "0" comes back as 0.
        /// </summary>
        public const string UInt32Type = "UInt32";
        /// <summary>
        /// An IntPtr item is parsed as Int64 so a 64-bit handle fits; a text that does not parse
        /// comes back unchanged.
        /// </summary>
        public const string IntPtrType = "IntPtr";
    }

    /// <summary>
    /// Log texts of the device item; each has exactly the placeholders its caller passes.
    /// </summary>
    public static class DeviceText
    {
        public const string ActionRunMessage = "Running action {0}";
        public const string DeviceCaptionSetMessageBase = "Caption set to {0}";
        public const string DeviceChildrenIDListCountMessageBase = "Child ID list holds {0} entries";
        public const string DeviceClassGUIDSetMessageBase = "ClassGUID set to {0}";
        public const string DeviceClassNameSetMessageBase = "Class name set to {0}";
        public const string DeviceCompatibleIDsSetMessageBase = "Compatible IDs hold {0} entries";
        public const string DeviceConfigFlagsSetMessageBase = "ConfigFlags set to {0}";
        public const string DeviceConfigManagerUserConfigSetMessageBase = "ConfigManagerErrorCode set to {0}";
        public const string DeviceCreationClassNameSetMessageBase = "CreationClassName set to {0}";
        public const string DeviceDescriptionSetMessageBase = "Description set to {0}";
        public const string DeviceDevInstSetMessageBase = "DevInst set to {0}";
        public const string DeviceErrorControlSetMessageBase = "ErrorControl set to {0}";
        public const string DeviceErrorDescriptionSetMessageBase = "ErrorDescription set to {0}";
        public const string DeviceHardwareIDsSetMessageBase = "Hardware IDs hold {0} entries";
        /// <summary>
        /// Two placeholders, device then status; formatting it with only one argument throws
        /// FormatException.
        /// </summary>
        public const string DeviceHealthStatusMessage = "Device {0} status: {1}";
        public const string DeviceIDSetMessageBase = "DeviceID set to {0}";
        public const string DeviceInstanceIDSetMessageBase = "DeviceInstanceID set to {0}";
        public const string DeviceIsClassSetMessageBase = "IsClass set to {0}";
        public const string DeviceIsInstanceSetMessageBase = "IsInstance set to {0}";
        public const string DeviceIsSingletonSetMessageBase = "IsSingleton set to {0}";
        public const string DeviceManufacturerSetMessageBase = "Manufacturer set to {0}";
        public const string DeviceModelSetMessageBase = "Model set to {0}";
        public const string DeviceNameSetMessageBase = "Name set to {0}";
        /// <summary>
        /// Has no placeholders, so it is logged exactly as written.
        /// </summary>
        public const string DeviceNameSubEventBase = "Filling the device from dictionary data";
        public const string DeviceNamespacePathSetMessageBase = "Namespace path set to {0}";
        public const string DeviceNotificationMessage = "Sending notification {0}";
        public const string DevicePNPClassSetMessageBase = "PNPClass set to {0}";
        public const string DevicePNPDeviceIDSetMessageBase = "PNPDeviceID set to {0}";
        public const string DeviceParentDeviceSetMessageBase = "Parent device set to {0}";
        public const string DeviceParentListCountMessageBase = "Parent ID list holds {0} entries";
        public const string DevicePathSetMessageBase = "Path set to {0}";
        public const string DeviceProblemCodeSetMessageBase = "ProblemCode set to {0}";
        public const string DevicePropertiesSubEventDCIM = "Filling the device from a WMI object";
        public const string DevicePropertiesSubEventIP = "Filling the device from item properties";
        public const string DeviceRegistryClassGuidMessageBase = "Registry ClassGUID: {0}";
        public const string DeviceRelativePathSetMessageBase = "Relative path set to {0}";
        /// <summary>
        /// Four placeholders in order: device, port, instance, type.
        /// </summary>
        public const string DeviceReturnMessage = "Device {0} on port {1}, instance {2}, type {3}";
        public const string DeviceServerSetMessageBase = "Server set to {0}";
        public const string DeviceServiceSetMessageBase = "Service set to {0}";
        public const string DeviceSetDeviceEnablePropertyMessage = "Setting {0} to {1}";
        public const string DeviceStatusSetMessageBase = "Status set to {0}";
        public const string DeviceSystemCreationClassNameSetMessageBase = "SystemCreationClassName set to {0}";
        public const string DeviceSystemNameSetMessageBase = "SystemName set to {0}";
        public const string DeviceTypeSetMessageBase = "Type set to {0}";
        public const string DeviceUiParsingFailMessage = "UI data could not be read: {0}";
        public const string FillCompleteXMessage = "Device {0} filled";
        /// <summary>
        /// This and the next two have no placeholders and carry spaces at their ends, so any values
        /// shown with them must be joined by concatenation, not string.Format.
        /// </summary>
        public const string FusionCheckDiagListXCountMessage = "Diagnostic task list: ";
        public const string FusionCheckDiagListYCountMessage = " tasks, ";
        public const string FusionCheckDiagListZCountMessage = " entries, first entry keys: ";
        /// <summary>
        /// Same shape as FillSubTable's keys: name, Punctuation.ParentIndex, position.
        /// </summary>
        public const string SimpleIndexedModelMessage = "{0}" + Punctuation.ParentIndex + "{1}";
    }

    /// <summary>
    /// PNP class names, service names and name markers, lower-cased because they are matched
    /// against lower-cased device texts.
    /// </summary>
    public static class DeviceTypeText
    {
        /// <summary>
        /// Every match text here is lower-case, so the example's PNPClass Media equals Media here
        /// only after it is lower-cased.
        /// </summary>
        public const string Audio = "audioendpoint";
        /// <summary>
        /// AudioService6 repeats usbaudio and AudioService7 repeats usbaudio2, so a service
        /// matching one tag also matches its twin; the example's audio device has service usbaudio.
        /// </summary>
        public const string AudioService1 = "usbaudio";
        public const string AudioService2 = "usbaudio2";
        public const string AudioService3 = "hdaudaddservice";
        public const string AudioService4 = "hdaudio";
        public const string AudioService5 = "bthhfaud";
        public const string AudioService6 = "usbaudio";
        public const string AudioService7 = "usbaudio2";
        public const string BIOS = "firmware";
        public const string BillBoard = "billboard";
        public const string Bluetooth = "bluetooth";
        public const string Camera = "camera";
        public const string CompositeMarker = "composite";
        public const string Computer = "computer";
        public const string ControllerService = "controller";
        public const string DiagnosticsService1 = "diagsvc";
        public const string DiagnosticsService2 = "usbdiag";
        public const string DiagnosticsService3 = "hiddiag";
        public const string DiagnosticsService4 = "devdiag";
        public const string DiagnosticsService5 = "sysdiag";
        public const string DiagnosticsService6 = "fwdiag";
        public const string Display = "display";
        public const string EC = "embeddedcontroller";
        public const string ExternalService = "dgfx";
        public const string FIDO = "fido";
        public const string HIDClass = "hidclass";
        public const string Hub = "hub";
        public const string Image = "image";
        public const string IntegratedService = "igfx";
        public const string IntelGraphicsService = "igfxn";
        public const string Keyboard = "keyboard";
        public const string Media = "media";
        /// <summary>
        /// Equals the example monitor's service text, and also its PNPClass Monitor once that is
        /// lower-cased.
        /// </summary>
        public const string Monitor = "monitor";
        public const string Mouse = "mouse";
        public const string Network = "net";
        public const string SoftwareComponent = "softwarecomponent";
        public const string StorageEP = "storage";
        public const string USB = "usb";
        public const string USBController = "usbxhci";
        public const string USBDevice = "usbdevice";
        public const string USBGraphics = "usbgraphics";
        public const string USBProperty = "usbproperty";
        public const string UsbCompositeHubService = "usbccgp";
        /// <summary>
        /// Same text as UsbHubService, so a device with service usbhub3 matches both tags.
        /// </summary>
        public const string UsbCompositeHubService1 = "usbhub3";
        /// <summary>
        /// Under exact comparison usbhub differs from usbhub3, so it does not match the two tags
        /// above.
        /// </summary>
        public const string UsbHub = "usbhub";
        public const string UsbHubService = "usbhub3";
        public const string Wireless = "wireless";
        /// <summary>
        /// This and the next line are log templates, not match texts: three placeholders (device,
        /// class, name) here and one (the chosen type) in the next.
        /// </summary>
        public const string SetInitialTypeStartMessageBase = "Classifying {0}, class {1}, name {2}";
        public const string SetInitialTypeEndMessageBase = "Classified as {0}";
    }

    /// <summary>
    /// Capitalised, so these never equal the lower-case match texts: DeviceTypes.Monitor is Monitor
    /// while DeviceTypeText.Monitor is monitor.
    /// </summary>
    public static class DeviceTypes
    {
        public const string Audio = "Audio";
        public const string BIOS = "BIOS";
        public const string Camera = "Camera";
        public const string Computer = "Computer";
        public const string Diagnostics = "Diagnostics";
        public const string Display = "Display";
        public const string ExternalGraphics = "ExternalGraphics";
        public const string HID = "HID";
        public const string HIDFIDO = "HIDFIDO";
        public const string InputDevice = "InputDevice";
        public const string IntegratedGraphics = "IntegratedGraphics";
        public const string Monitor = "Monitor";
        public const string Mouse = "Mouse";
        public const string Network = "Network";
        public const string SoftwareComponent = "SoftwareComponent";
        public const string USBC = "USBC";
        public const string USBCompositeHUB = "USBCompositeHUB";
        public const string USBEC = "USBEC";
        public const string USBHub = "USBHub";
        public const string USBProp = "USBProp";
        /// <summary>
        /// Unassigned and Unknown are distinct values, so a comparison with one never matches the
        /// other.
        /// </summary>
        public const string Unassigned = "Unassigned";
        /// <summary>
        /// Differs only in case from OperationResult.Unknown (unknown), so an ordinal comparison
        /// treats the two as different.
        /// </summary>
        public const string Unknown = "Unknown";
        /// <summary>
        /// Not the same text as DeviceTypeText.Wireless (wireless), which is the lower-case match
        /// text.
        /// </summary>
        public const string WirelessDevice = "WirelessDevice";
    }
}
