namespace IXVEVO.Vision.HW.SetupDI
{
    public static class ConstantName
    {
        /// <summary>
        /// Separates a device ID from its instance ID in a full ID and a DUID.
        /// </summary>
        public const char SLASH_CHARACTER = '\\';
    }

    /// <summary>
    /// Splits a full device ID (USB\VID_046D&amp;PID_C52B\5&amp;2A6D8E2F&amp;0&amp;3) at its last
    /// separator into the device ID and the device instance ID.
    /// </summary>
    public static class Formatting
    {
        public static string CollectOnlyDeviceID(string fullDeviceID)
        {
            int last = fullDeviceID.LastIndexOf(ConstantName.SLASH_CHARACTER);
            return last < 0 ? fullDeviceID : fullDeviceID.Substring(0, last);
        }

        public static string CollectDeviceInstanceID(string fullDeviceID)
        {
            int last = fullDeviceID.LastIndexOf(ConstantName.SLASH_CHARACTER);
            return last < 0 ? string.Empty : fullDeviceID.Substring(last + 1);
        }
    }
}
