/*
 * Exposes one shared DeviceData instance, created once during type initialization; its readonly
 * delimiter field is read from the string table when that instance is constructed.
 */
using StringTables;

namespace IXVEVO.Vision.HW.Devices
{
    public class DeviceData
    {



        public readonly string ADD_PROP_VALUE_TYPE_DELIMETER = StringTable.GetString0();
        /// <summary>
        /// The private constructor leaves moduleData as the only instance, so every caller of
        /// GetInstance receives the same object.
        /// </summary>
        private DeviceData() { }

        public static DeviceData GetInstance()
        {
            return moduleData;
        }

        private static DeviceData moduleData = new DeviceData();

    }
}
