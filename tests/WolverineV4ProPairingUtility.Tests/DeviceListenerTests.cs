/*
 * Checks DeviceListener.Process against device-interface broadcasts built by hand. An added pair
 * raises a connect event and then a disconnect event. An unlisted PID, or a message code other
 * than WM_DEVICECHANGE, raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

namespace WolverineV4ProPairingUtility.Tests
{
    public class DeviceListenerTests
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private static readonly IntPtr DBT_DEVICEARRIVAL = (IntPtr)0x8000;
        private static readonly IntPtr DBT_DEVICEREMOVECOMPLETE = (IntPtr)0x8004;

        [Fact]
        public void ReportsArrivalAndRemovalOfAddedPairsOnly()
        {
            var controller = new Common.VidPid("1532", "0A74");
            var listener = new DeviceListener();
            listener.AddDevice(controller);
            var events = new List<DeviceListenerEvent>();
            listener.RaiseDeviceEvent += (sender, e) => events.Add(e);

            // The path is lowercase while the added pair is uppercase, so this shows that matching
            // ignores case.
            IntPtr added = Broadcast(@"\\?\usb#vid_1532&pid_0a74#6&1a2b3c&0&2#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            // Same VID but PID 0A99, which was never added, so it must raise no event.
            IntPtr other = Broadcast(@"\\?\USB#VID_1532&PID_0A99#6&1a2b3c&0&3#{a5dcbf10-6530-11d2-901f-00c04fb951ed}");
            try
            {
                listener.Process(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, added);
                listener.Process(WM_DEVICECHANGE, DBT_DEVICEREMOVECOMPLETE, added);
                listener.Process(WM_DEVICECHANGE, DBT_DEVICEARRIVAL, other);
                // A message code one below WM_DEVICECHANGE checks that Process filters on the
                // message before reading the broadcast.
                listener.Process(WM_DEVICECHANGE - 1, DBT_DEVICEARRIVAL, added);
            }
            finally
            {
                // Broadcast returns unmanaged memory, so it is freed in finally even if Process
                // throws.
                Marshal.FreeHGlobal(added);
                Marshal.FreeHGlobal(other);
            }

            Assert.Equal(2, events.Count);
            Assert.True(events[0].IsConnected());
            Assert.False(events[1].IsConnected());
            // == here is VidPid's overloaded operator, which compares hex digits, not references.
            Assert.True(controller == events[0].GetVidPid());
            Assert.True(controller == events[1].GetVidPid());
        }

        /// <summary>
        /// A DEV_BROADCAST_DEVICEINTERFACE as Windows lays it out: size, device type, reserved,
        /// class GUID, then the UTF-16 name.
        /// </summary>
        private static IntPtr Broadcast(string name)
        {
            // The trailing NUL ends the string for Marshal.PtrToStringUni; a 10-character name
            // gives 28 + 11 * 2 = 50 bytes.
            char[] chars = (name + "\0").ToCharArray();
            int size = 28 + chars.Length * 2;
            IntPtr broadcast = Marshal.AllocHGlobal(size);
            Marshal.WriteInt32(broadcast, 0, size);
            // Type 5 at offset 4 is what Process checks; the GUID follows at 12, after the size,
            // type and reserved fields.
            Marshal.WriteInt32(broadcast, 4, 5);
            Marshal.WriteInt32(broadcast, 8, 0);
            Marshal.Copy(new Guid("a5dcbf10-6530-11d2-901f-00c04fb951ed").ToByteArray(), 0, broadcast + 12, 16);
            Marshal.Copy(chars, 0, broadcast + 28, chars.Length);
            return broadcast;
        }
    }
}
