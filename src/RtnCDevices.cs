/*
 * Supplies a fixed integer code, 13000000, returned unchanged on every read of the static Code
 * property.
 */
namespace IXVEVO.Vision.HW.Devices
{
    public static class RtnCDevices
    {
        public static int Code
        {
            get
            {
                return 13000000;
            }
        }
    }
}
