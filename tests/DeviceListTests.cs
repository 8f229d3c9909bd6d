/*
 * Checks DeviceList lookups and copying on a two-item list built by TwoDevices. The lookup test
 * asserts case-insensitive matches by instance ID, DUID, device ID, full device ID and the pair of
 * both, and null or -1 when nothing matches. The copy test builds three lists from one original
 * through the class constructor, the interface constructor and Copy. It then changes the original
 * and one copy to show each list keeps its own membership while holding the same item objects.
 */
using IXVEVO.Vision.HW.Devices;
using Xunit;

namespace Devices.Tests
{
    public class DeviceListTests
    {
        /// <summary>
        /// TestData.NewItem splits each path at its last backslash, so first gets instance ID
        /// 5&amp;2A6D8E2F&amp;0&amp;3. The order of Add puts first at index 0 and second at index
        /// 1, which the index assertions rely on.
        /// </summary>
        private static DeviceList TwoDevices(out DeviceItem first, out DeviceItem second)
        {
            first = TestData.NewItem(@"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3");
            second = TestData.NewItem(@"HID\VID_046D&PID_C52B&MI_00\7&1B2C&0&0000");
            DeviceList list = new DeviceList();
            list.Add(first);
            list.Add(second);
            return list;
        }

        [Fact]
        public void LookupsIgnoreCaseAndGiveNothingWhenAbsent()
        {
            DeviceList list = TwoDevices(out DeviceItem first, out DeviceItem second);

            Assert.Same(second, list.GetByDeviceInstanceID("7&1b2c&0&0000"));
            Assert.Same(first, list.GetByDUID(@"usb\vid_046d&pid_c52b\5&2a6d8e2f&0&3"));
            Assert.Same(second, list.GetFirstByDeviceID(@"hid\vid_046d&pid_c52b&mi_00"));
            Assert.Equal(1, list.FindFirstIndexByFullDeviceID(@"HID\VID_046D&PID_C52B&MI_00\7&1B2C&0&0000"));
            Assert.Same(first, list.GetFirstByDeviceIDAndDeviceInstanceID(@"USB\VID_046D&PID_C52B", "5&2A6D8E2F&0&3"));

            Assert.Null(list.GetByDeviceInstanceID("5&FFFF"));
            // An empty instance ID matches no item.
            Assert.Equal(-1, list.FindIndexByDeviceInstanceID(string.Empty));
            // The device ID of first joined with the instance ID of second: the DUID must match as
            // a whole.
            Assert.Null(list.GetByDUID(@"USB\VID_046D&PID_C52B\7&1B2C&0&0000"));
            Assert.Equal(-1, list.FindFirstIndexByDeviceID(@"PCI\VEN_8086"));
            Assert.Null(list.GetFirstByDeviceIDAndDeviceInstanceID(@"USB\VID_046D&PID_C52B", "7&1B2C&0&0000"));
        }

        [Fact]
        public void CopiesHoldTheDevicesInAListOfTheirOwn()
        {
            DeviceList original = TwoDevices(out DeviceItem first, out DeviceItem second);
            DeviceList fromClass = new DeviceList(original);
            DeviceList fromInterface = new DeviceList((IDeviceList)original);
            DeviceList copied = new DeviceList();

            Assert.True(copied.Copy(original));
            // Grows the original to 3 after the copies exist, while fromInterface still holds only
            // the two items.
            original.Add(TestData.NewItem(@"USB\VID_1234&PID_0001\1"));
            // Removing from fromClass shifts second to its index 0 while original keeps first.
            fromClass.RemoveAt(0);

            Assert.Equal(3, original.Count);
            Assert.Same(second, fromClass[0]);
            Assert.Equal(new IListDevice[] { first, second }, fromInterface.List);
            Assert.Same(first, copied.GetByDUID(first.DUID));
            // Copy from null returns false.
            Assert.False(copied.Copy(null));
        }
    }
}
