/*
 * Pairs a dongle and a device over wired connections in two cycles: first under the gamepad type,
 * then under the game controller type with a new UNIAA but the same SKD, LTK and IV. Each cycle
 * opens both devices, checks their addresses and optionally clears old pairing data. It then
 * cross-writes each side's address plus the shared payload to the other and reads the records back
 * to compare. Finally it optionally reboots both devices and waits for them to reopen. Reboot
 * progress is reported through the static RebootDeviceStateChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WolverineV4ProPairingUtility
{
    public static class PairingCommon
    {
        private const int devtypegamepad = 8;
        private const int devtypegamecontroller = 0x0a;

        /// <summary>
        /// Raised with Unplugged just before the reboot commands and with Plugged once both devices
        /// reopen. Handlers run synchronously on the calling thread, and a cycle that fails after
        /// Unplugged returns without raising Plugged.
        /// </summary>
        public static event Action<RebootDeviceState> RebootDeviceStateChanged;

        /// <summary>
        /// Returns 1 on success, -1 if the dongle cannot be opened, -2 if the device cannot be
        /// opened, and 0 for any later failure. The first failing cycle's code is returned, so step
        /// 2 never runs when step 1 fails.
        /// </summary>
        public static int WiredPairing(Common.VidPid donglevidpid, Common.VidPid devicevidpid)
        {
            byte[] basePayload = PairingHelper.GenerateUniaaSkdLtkIvPayload(null);

            // 1) Pair as Gamepad (8) without rebooting.
            int step1 = RunOnePairingCycle(
                donglevidpid,
                devicevidpid,
                basePayload,
                devtypegamepad,
                shouldReboot: false,
                shouldClear: true);

            if (step1 != 1)
            {
                return step1;
            }

            // Record the UNIAA generated in step 1, then derive a new UNIAA (same rule/exclusion)
            // while keeping SKD/LTK/IV shared for consistency between steps.
            var usedUniaaList = new List<string> { PairingHelper.UniaaToHexLower(basePayload) };
            byte[] modePayload = PairingHelper.GenerateUniaaSkdLtkIvPayloadWithSharedSuffix(
                basePayload,
                usedUniaaList);

            // 2) Pair as GameController (0x0a) and reboot both sides.
            int step2 = RunOnePairingCycle(
                donglevidpid,
                devicevidpid,
                modePayload,
                devtypegamecontroller,
                shouldReboot: true,
                shouldClear: false);

            if (step2 != 1)
            {
                return step2;
            }

            return 1;
        }

        /// <summary>
        /// When shouldClear is set, the old pairing info of both sides is cleared before the write.
        /// </summary>
        private static int RunOnePairingCycle(
            Common.VidPid donglevidpid,
            Common.VidPid devicevidpid,
            byte[] payload,
            byte devtype,
            bool shouldReboot,
            bool shouldClear)
        {
            // VID and PID are parsed as hexadecimal text, so "0A1B" becomes 0x0A1B (2587). Text
            // that is not valid hex makes Convert throw instead of returning a code.
            IntPtr donglehandle = AirohaCommandLib.OpenDevice(
                Convert.ToUInt16(donglevidpid.GetVID(), 16),
                Convert.ToUInt16(donglevidpid.GetPID(), 16));
            if (donglehandle == IntPtr.Zero)
            {
                return -1;
            }

            IntPtr devicehandle = AirohaCommandLib.OpenDevice(
                Convert.ToUInt16(devicevidpid.GetVID(), 16),
                Convert.ToUInt16(devicevidpid.GetPID(), 16));
            if (devicehandle == IntPtr.Zero)
            {
                // Only the dongle handle exists at this point, so it is closed here. After this,
                // the finally block closes both handles.
                AirohaCommandLib.CloseHandle(donglehandle);
                return -2;
            }

            // Both handles are closed on every return from here on.
            try
            {
                byte[] donglemacaddress;
                // Addresses are read before anything is cleared or written. A device that returns
                // no address, or an all-zero one, ends the cycle with its pairing data untouched.
                if (!TryGetValidAddress(donglehandle, out donglemacaddress))
                {
                    return 0;
                }

                byte[] devicemacaddress;
                if (!TryGetValidAddress(devicehandle, out devicemacaddress))
                {
                    return 0;
                }

                if (shouldClear && (!AirohaCommandLib.ClearPairingInfoWithRetry(donglehandle) || !AirohaCommandLib.ClearPairingInfoWithRetry(devicehandle)))
                {
                    return 0;
                }

                if (!PairAndVerify(donglehandle, devicehandle, donglemacaddress, devicemacaddress, payload, devtype))
                {
                    return 0;
                }

                if (!shouldReboot)
                {
                    return 1;
                }

                NotifyRebootDeviceState(RebootDeviceState.Unplugged);

                if (!AirohaCommandLib.RebootWinonaT1(donglehandle))
                {
                    return 0;
                }

                if (!AirohaCommandLib.RebootWinonaT1(devicehandle))
                {
                    return 0;
                }

                // A fixed 2 second wait is followed by up to 20 open attempts 300 ms apart for
                // each device, up to about 8 seconds for the dongle alone. The reopened handles
                // only show that the devices are back, and they are closed at once.
                Thread.Sleep(2000);

                IntPtr newdonglehandle = OpenDeviceWithRetry(donglevidpid, retryCount: 20, intervalMs: 300);
                if (newdonglehandle == IntPtr.Zero)
                {
                    return 0;
                }
                AirohaCommandLib.CloseHandle(newdonglehandle);

                IntPtr newdevicehandle = OpenDeviceWithRetry(devicevidpid, retryCount: 20, intervalMs: 300);
                if (newdevicehandle == IntPtr.Zero)
                {
                    return 0;
                }
                AirohaCommandLib.CloseHandle(newdevicehandle);

                NotifyRebootDeviceState(RebootDeviceState.Plugged);
                return 1;
            }
            finally
            {
                // The handles opened before the reboot are closed here as well, including on the
                // reboot path.
                AirohaCommandLib.CloseHandle(donglehandle);
                AirohaCommandLib.CloseHandle(devicehandle);
            }
        }

        /// <summary>
        /// The dongle receives the device's address and the device receives the dongle's, each
        /// followed by the same payload. Both records are then read back under the same devtype and
        /// must match byte for byte. With a 44 byte payload each record is 50 bytes, which fits the
        /// byte length argument.
        /// </summary>
        private static bool PairAndVerify(
            IntPtr dongleHandle,
            IntPtr deviceHandle,
            byte[] dongleAddress,
            byte[] deviceAddress,
            byte[] payload,
            byte devtype)
        {
            // MAC(6) + UNIAA(4) + SKD(16) + LTK(16) + IV(8) = 50 bytes
            byte[] deviceInfo = BuildPairingInfo(deviceAddress, payload);
            byte[] dongleInfo = BuildPairingInfo(dongleAddress, payload);

            if (!AirohaCommandLib.WritePairingInfoWithRetry(dongleHandle, deviceInfo, (byte)deviceInfo.Length, devtype, retryCount: 3))
            {
                return false;
            }

            if (!AirohaCommandLib.WritePairingInfoWithRetry(deviceHandle, dongleInfo, (byte)dongleInfo.Length, devtype, retryCount: 3))
            {
                return false;
            }

            byte[] dongleReadback = new byte[deviceInfo.Length];
            if (!AirohaCommandLib.ReadPairingInfoWithRetry(dongleHandle, dongleReadback, (byte)dongleReadback.Length, devtype, retryCount: 3))
            {
                return false;
            }

            byte[] deviceReadback = new byte[dongleInfo.Length];
            if (!AirohaCommandLib.ReadPairingInfoWithRetry(deviceHandle, deviceReadback, (byte)deviceReadback.Length, devtype, retryCount: 3))
            {
                return false;
            }

            if (!dongleReadback.SequenceEqual(deviceInfo))
            {
                return false;
            }

            if (!deviceReadback.SequenceEqual(dongleInfo))
            {
                return false;
            }

            return true;
        }

        private static bool TryGetValidAddress(IntPtr handle, out byte[] address)
        {
            address = new byte[6];
            if (!AirohaCommandLib.GetDeviceAddressWithRetry(handle, address, (byte)address.Length, retryCount: 3))
            {
                return false;
            }

            // A read that succeeds but leaves all six bytes zero does not count as a valid
            // address.
            return address.Any(b => b != 0);
        }

        /// <summary>
        /// Returns the first non-zero handle and sleeps intervalMs only after a failed attempt. The
        /// caller owns the returned handle and must close it.
        /// </summary>
        private static IntPtr OpenDeviceWithRetry(Common.VidPid vidpid, int retryCount, int intervalMs)
        {
            for (int i = 0; i < retryCount; i++)
            {
                IntPtr handle = AirohaCommandLib.OpenDevice(
                    Convert.ToUInt16(vidpid.GetVID(), 16),
                    Convert.ToUInt16(vidpid.GetPID(), 16));
                if (handle != IntPtr.Zero)
                {
                    return handle;
                }

                Thread.Sleep(intervalMs);
            }

            return IntPtr.Zero;
        }

        private static byte[] BuildPairingInfo(byte[] address, byte[] uniaa)
        {
            // The result is the address bytes followed by the whole payload passed as uniaa, not
            // just its first four bytes.
            byte[] output = new byte[address.Length + uniaa.Length];
            Buffer.BlockCopy(address, 0, output, 0, address.Length);
            Buffer.BlockCopy(uniaa, 0, output, address.Length, uniaa.Length);
            return output;
        }

        private static void NotifyRebootDeviceState(RebootDeviceState state)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            Action<RebootDeviceState> handler = RebootDeviceStateChanged;
            if (handler != null)
            {
                handler(state);
            }
        }
    }
}
