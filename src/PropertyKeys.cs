/*
 * Extends the base key set with string constants naming device-level entries, such as address,
 * parent and child ID lists, firmware version and USB path. Callers can then reach every key, base
 * and derived, through this one type.
 */
using IXVEVO.Vision.Models;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.HW.Cntrl;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// The base type is written fully qualified because this class shares its simple name. As const
    /// fields, these values are copied into compiled callers, so changing a value needs dependent
    /// assemblies rebuilt.
    /// </summary>
    public class PropertyKeys : IXVEVO.Vision.HW.PCim.PropertyKeys
    {
        public const string ADDRESS = "Address";

        public const string CHILD_ID_LIST = "ChildIDList";

        public const string CONNECTION_PORT = "ConnectionPort";

        public const string CONFIGURATION = "Configuration";

        public const string DEVICE_DESC = "DeviceDesc";

        public const string DEVICE_INSTANCE_ID = "DeviceInstanceID";

        public const string DEVICE_NAME = "DeviceName";

        public const string DEV_INST = "DevInst";

        public const string DEV_HANDLE = "DevHandle";

        /// <summary>
        /// The identifier and value differ here, as with FIRMWARE_VERSION and MODEL_NAME; only the
        /// string value exists at runtime.
        /// </summary>
        public const string DRIVER_KEY = "Driver";

        public const string ENABLED = "Enabled";

        public const string FIRMWARE_VERSION = "FWVersion";

        public const string FRIENDLY_NAME = "FriendlyName";

        public const string LOCATION_INFO = "LocationInfo";

        public const string MFG = "Mfg";

        public const string MODEL_NAME = "Model";

        public const string PARENT_HUB_INDEX = "ParentHubIndex";

        public const string PARENT_ID = "ParentID";

        public const string PARENT_ID_LIST = "ParentIDList";

        public const string PHYSICAL_DEVICE_OBJECT_NAME = "PhysicalDeviceObjectName";

        public const string PORT_ID = "PortID";

        public const string SOLUTIONS = "Solutions";

        public const string SUBITEM_OF = "Subitem_Of";

        public const string USB_PATH = "USB_Path";

    }
}
