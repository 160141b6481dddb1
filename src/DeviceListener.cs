/*
 * Turns Windows device-change messages into events for chosen USB devices. AddDevice fills a list
 * of VID/PID pairs, and Start asks Windows to send USB device-interface notifications to the given
 * window. That window's message handler must then pass each message to Process. Process reads the
 * interface name from the broadcast and pulls out its VID and PID. If that pair is in the list, it
 * raises RaiseDeviceEvent with connected true on arrival and false on removal.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Reports USB arrivals and removals of the added VID/PID pairs from the WM_DEVICECHANGE
    /// messages of the window that Start registers.
    /// </summary>
    public class DeviceListener
    {
        /// <summary>
        /// These are the Windows message and event codes; only arrival and remove-complete are
        /// acted on, so every other device-change event passes silently.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        // DEV_BROADCAST_DEVICEINTERFACE: size(4) + devicetype(4) + reserved(4) + classguid(16), then the name.
        private const int DBCC_NAME_OFFSET = 28;
        private static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        private static readonly Regex VidPidPattern = new Regex("VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);

        /// <summary>
        /// Filled only by AddDevice, with no duplicate check; lookups go through VidPid.Equals, so
        /// the case of the hex digits does not matter.
        /// </summary>
        private readonly List<Common.VidPid> devices = new List<Common.VidPid>();

        public event EventHandler<DeviceListenerEvent> RaiseDeviceEvent;

        /// <summary>
        /// Sequential layout lets Marshal.SizeOf count the header plus the two-byte dbcc_name field
        /// and any padding, which is the size the filter reports in dbcc_size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceInterface
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            public short dbcc_name;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, ref DevBroadcastDeviceInterface notificationFilter, int flags);

        public void AddDevice(Common.VidPid vidpid)
        {
            devices.Add(vidpid);
        }

        /// <summary>
        /// Start only makes Windows deliver the messages; Process works on whatever is fed to it,
        /// registered or not, as the tests show.
        /// </summary>
        public void Start(IntPtr windowHandle)
        {
            DevBroadcastDeviceInterface filter = new DevBroadcastDeviceInterface();
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = GUID_DEVINTERFACE_USB_DEVICE;
            RegisterDeviceNotification(windowHandle, ref filter, DEVICE_NOTIFY_WINDOW_HANDLE);
        }

        public void Process(int msg, IntPtr wParam, IntPtr lParam)
        {
            // Going through Int64 lets the cast work with both 32- and 64-bit pointers.
            int eventType = (int)wParam.ToInt64();
            // The short-circuit order matters: lParam is read as a broadcast only after the
            // message and event type match, because for other messages it need not point to one.
            if (msg != WM_DEVICECHANGE || (eventType != DBT_DEVICEARRIVAL && eventType != DBT_DEVICEREMOVECOMPLETE)
                || Marshal.ReadInt32(lParam, 4) != DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }

            Match match = VidPidPattern.Match(Marshal.PtrToStringUni(IntPtr.Add(lParam, DBCC_NAME_OFFSET)));
            if (!match.Success)
            {
                return;
            }

            Common.VidPid vidpid = new Common.VidPid(match.Groups[1].Value, match.Groups[2].Value);
            // Contains uses VidPid equality, so "0a74" from a path matches an added "0A74"; a pair
            // added twice still raises one event.
            if (devices.Contains(vidpid))
            {
                // With no subscribers nothing happens.
                RaiseDeviceEvent?.Invoke(this, new DeviceListenerEvent(vidpid, eventType == DBT_DEVICEARRIVAL));
            }
        }
    }

    public class DeviceListenerEvent : EventArgs
    {
        private readonly Common.VidPid vidpid;
        private readonly bool connected;

        public DeviceListenerEvent(Common.VidPid vidpid, bool connected)
        {
            this.vidpid = vidpid;
            this.connected = connected;
        }

        public Common.VidPid GetVidPid() { return vidpid; }

        public bool IsConnected() { return connected; }
    }
}
