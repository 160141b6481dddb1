/*
 * Declares P/Invoke entry points into the native AirohaCommandLib.dll and kernel32 for opening a
 * device by VID/PID, reading its address, clearing, writing and reading pairing records, and
 * rebooting it. It also wraps four of those native calls in retry loops. Every native call after
 * OpenDevice takes the handle that OpenDevice returned, and that handle is released through
 * kernel32 CloseHandle.
 */
using System;
using System.Runtime.InteropServices;

namespace WolverineV4ProPairingUtility
{
    public static class AirohaCommandLib
    {
        /// <summary>
        /// The native export is named Open, and EntryPoint maps it to OpenDevice. Callers treat
        /// IntPtr.Zero as a failure to open.
        /// </summary>
        [DllImport("AirohaCommandLib.dll", EntryPoint = "Open", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr OpenDevice(ushort vid, ushort pid);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RebootWinonaT1(IntPtr handle);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ClearPairingInfoSilver(IntPtr handle);

        /// <summary>
        /// key is a buffer the caller allocates and passes to native code, with its length in
        /// returnLen, so a buffer can be at most 255 bytes.
        /// </summary>
        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetWinonaT1DeviceAddress(IntPtr handle, byte[] key, byte returnLen);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetUNIAAByDeviceType(IntPtr handle, byte[] key, byte returnLen, byte devtype);

        [DllImport("AirohaCommandLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetUNIAAByDeviceType(IntPtr handle, byte[] key, byte returnLen, byte devtype);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Each retry wrapper calls its native function up to retryCount times back to back with no
        /// delay and returns true on the first success. A retryCount of zero or less makes no call
        /// and returns false.
        /// </summary>
        public static bool ClearPairingInfoWithRetry(IntPtr handle, int retryCount = 3)
        {
            for (int i = 0; i < retryCount; i++)
            {
                if (ClearPairingInfoSilver(handle))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool GetDeviceAddressWithRetry(IntPtr handle, byte[] key, byte len, int retryCount = 3)
        {
            for (int i = 0; i < retryCount; i++)
            {
                if (GetWinonaT1DeviceAddress(handle, key, len))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool WritePairingInfoWithRetry(IntPtr handle, byte[] key, byte len, byte devtype, int retryCount = 3)
        {
            for (int i = 0; i < retryCount; i++)
            {
                if (SetUNIAAByDeviceType(handle, key, len, devtype))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool ReadPairingInfoWithRetry(IntPtr handle, byte[] key, byte len, byte devtype, int retryCount = 3)
        {
            for (int i = 0; i < retryCount; i++)
            {
                if (GetUNIAAByDeviceType(handle, key, len, devtype))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
