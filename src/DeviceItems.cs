/*
 * Groups device-category names as public string constants; ANY covers every category, while the
 * rest name individual hardware kinds such as storage, network adapters, input devices, ports and
 * processors.
 */
namespace IXVEVO.Vision.HW.Devices
{
    public class DeviceItems
    {
        /// <summary>
        /// "All Type" is used to indicate for all devices.
        /// </summary>
        public const string ANY = "All Type";
        /// <summary>
        /// Being const, each value is copied into calling code at compile time, so a changed value
        /// reaches callers only after they are rebuilt.
        /// </summary>
        public const string AUDIO = "Audio";
        public const string BATTERY = "Battery";
        public const string BLUETOOTH_CONTROLLER = "BluetoothController";
        public const string BLUETOOTH_PORT = "BluetoothPort";
        public const string CAMERA = "Camera";
        public const string COMPUTER = "Computer";
        public const string DISPLAY_ADAPTER = "DisplayAdapter";
        public const string DOCK = "Dock";
        public const string DRIVER = "Driver";
        public const string HID_KEYBOARD = "HIDKeyboard";
        public const string HID_MOUSE = "HIDMouse";
        public const string HID_PHONE = "HIDPhone";
        public const string HID_POINTING_DEVICE = "HIDPointingDevice";
        public const string HID_POWER_BUTTON = "HIDPowerButton";
        /// <summary>
        /// Mass storage is split by bus into three separate entries: NVMe, SATA and SCSI.
        /// </summary>
        public const string MASS_STORAGE_NVME = "MassStorageNVMe";
        public const string MASS_STORAGE_SATA = "MassStorageSata";
        public const string MASS_STORAGE_SCSI = "MassStorageSCSI";
        public const string MEMORY = "Memory";
        public const string MONITOR = "Monitor";
        public const string MOTHERBOARD = "Motherboard";

        /// <summary>
        /// The general NIC entry sits alongside four more specific network entries (wireless,
        /// wired, virtual and Bluetooth), each a distinct string.
        /// </summary>
        public const string NIC = "NIC";
        public const string NIC_WIRELESS = "NICWireless";
        public const string NIC_WIRED = "NICWired";
        public const string NIC_VIRTUAL = "NICVirtual";
        public const string NIC_BLUETOOTH = "NICBluetooth";
        public const string POWER = "Power";
        public const string PROCESSOR = "Processor";
        public const string SYSTEM = "System";
        public const string THUNDERBOLT = "Thunderbolt";
        public const string USB_CONTROLLER = "USBController";
        public const string USB_HUB = "USBHub";
        public const string USB_PORT = "USBPort";
        /// <summary>
        /// NeuralProcessor comes after the USB entries, outside the alphabetical ordering of the
        /// others; the order of the declarations does not affect any value.
        /// </summary>
        public const string NEURAL_PROCESSOR = "NeuralProcessor";

    }
}
