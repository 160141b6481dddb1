/*
 * Tests device presence, wired pairing and the payload helpers through AirohaCommandLib. UsbPort
 * plugs and unplugs devices with given addresses and counts open handles. DevicePresenceTests and
 * PairingTests share one xUnit collection, so they run one after another on the same plug state,
 * and each test first sets the state it needs. PairingTests reads back per-device-type info slots
 * to check what WiredPairing wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Xunit;

namespace WolverineV4ProPairingUtility.Tests
{
    /// <summary>
    /// The test's hand at the USB port of the device stand-in, whose state every test of the
    /// "Device stand-in" collection shares.
    /// </summary>
    internal static class UsbPort
    {
        [DllImport("AirohaCommandLib.dll")]
        public static extern bool PlugDevice(ushort vid, ushort pid, byte[] address);

        [DllImport("AirohaCommandLib.dll")]
        public static extern bool UnplugDevice(ushort vid, ushort pid);

        [DllImport("kernel32.dll")]
        public static extern int OpenHandleCount();
    }

    /// <summary>
    /// xUnit runs no two tests of one collection in parallel, which keeps the shared plug state
    /// consistent.
    /// </summary>
    [Collection("Device stand-in")]
    public class DevicePresenceTests
    {
        [Fact]
        public void IsExistFollowsPlugAndUnplug()
        {
            UsbPort.PlugDevice(0x1532, 0x0A79, new byte[] { 1, 2, 3, 4, 5, 6 });
            Assert.True(Common.device.IsExist(0x1532, 0x0A79));

            UsbPort.UnplugDevice(0x1532, 0x0A79);
            Assert.False(Common.device.IsExist(0x1532, 0x0A79));
        }
    }

    [Collection("Device stand-in")]
    public class PairingTests
    {
        private const ushort Vid = 0x1532, DonglePid = 0x0A78, ControllerPid = 0x0A74;
        private static readonly byte[] DongleAddress = { 0x11, 0x22, 0x33, 0x44, 0x55, 0x66 };
        private static readonly byte[] ControllerAddress = { 0xA1, 0xA2, 0xA3, 0xA4, 0xA5, 0xA6 };

        /// <summary>
        /// Dongle first (0A78), controller second (0A74), matching the constants below.
        /// </summary>
        private static int Pair()
        {
            return PairingCommon.WiredPairing(new Common.VidPid("1532", "0A78"), new Common.VidPid("1532", "0A74"));
        }

        /// <summary>
        /// found reports whether a slot of that type exists; the length is cast to byte, so it must
        /// stay at most 255.
        /// </summary>
        private static byte[] Slot(ushort pid, byte devtype, int length, out bool found)
        {
            byte[] info = new byte[length];
            IntPtr handle = AirohaCommandLib.OpenDevice(Vid, pid);
            found = AirohaCommandLib.GetUNIAAByDeviceType(handle, info, (byte)length, devtype);
            return info;
        }

        [Fact]
        public void PairingWritesBothModesIntoBothDevicesAndClearsOldInfo()
        {
            UsbPort.PlugDevice(Vid, DonglePid, DongleAddress);
            UsbPort.PlugDevice(Vid, ControllerPid, ControllerAddress);
            // Fills a type-3 slot on both devices so the test can check that pairing removes old
            // info.
            byte[] stale = { 9, 9, 9 };
            foreach (ushort pid in new[] { DonglePid, ControllerPid })
            {
                Assert.True(AirohaCommandLib.SetUNIAAByDeviceType(AirohaCommandLib.OpenDevice(Vid, pid), stale, 3, 3));
            }
            var states = new List<RebootDeviceState>();
            Action<RebootDeviceState> record = states.Add;
            PairingCommon.RebootDeviceStateChanged += record;
            // The handle count is taken before pairing and must match afterwards, so WiredPairing
            // has to close every handle it opens.
            int result, handles = UsbPort.OpenHandleCount();
            try
            {
                result = Pair();
            }
            finally
            {
                PairingCommon.RebootDeviceStateChanged -= record;
            }

            // 1 is the success result.
            Assert.Equal(1, result);
            Assert.Equal(handles, UsbPort.OpenHandleCount());
            var payloads = new List<byte[]>();
            foreach (byte devtype in new byte[] { 8, 0x0a })
            {
                byte[] dongleInfo = Slot(DonglePid, devtype, 50, out bool dongleFound);
                byte[] controllerInfo = Slot(ControllerPid, devtype, 50, out bool controllerFound);
                Assert.True(dongleFound && controllerFound);
                // Each device's slot starts with the other device's 6-byte address, and the bytes
                // after it are identical on both devices.
                Assert.Equal(ControllerAddress, dongleInfo.Take(6));
                Assert.Equal(DongleAddress, controllerInfo.Take(6));
                Assert.Equal(dongleInfo.Skip(6), controllerInfo.Skip(6));
                payloads.Add(dongleInfo.Skip(6).ToArray());
            }
            // Types 8 and 0x0a get payloads that share everything after the first four bytes, and
            // those four bytes must differ.
            Assert.Equal(payloads[0].Skip(4), payloads[1].Skip(4));
            Assert.NotEqual(payloads[0].Take(4), payloads[1].Take(4));
            Slot(DonglePid, 3, 3, out bool dongleStale);
            Slot(ControllerPid, 3, 3, out bool controllerStale);
            Assert.False(dongleStale || controllerStale);
            // Subscribers must see exactly Unplugged, then Plugged, during one pairing.
            Assert.Equal(new[] { RebootDeviceState.Unplugged, RebootDeviceState.Plugged }, states);
        }

        [Fact]
        public void PairingFailsWithoutEitherDeviceOrWithAZeroAddress()
        {
            // The return codes traced here are -1 with no dongle, -2 with no controller, and 0
            // when the dongle reports an all-zero address.
            UsbPort.UnplugDevice(Vid, DonglePid);
            UsbPort.PlugDevice(Vid, ControllerPid, ControllerAddress);
            int handles = UsbPort.OpenHandleCount();
            Assert.Equal(-1, Pair());

            UsbPort.PlugDevice(Vid, DonglePid, DongleAddress);
            UsbPort.UnplugDevice(Vid, ControllerPid);
            Assert.Equal(-2, Pair());

            UsbPort.PlugDevice(Vid, DonglePid, new byte[6]);
            UsbPort.PlugDevice(Vid, ControllerPid, ControllerAddress);
            Assert.Equal(0, Pair());
            // No handle is left open after any of the three failed pairings.
            Assert.Equal(handles, UsbPort.OpenHandleCount());
        }
    }

    public class PairingHelperTests
    {
        [Fact]
        public void PayloadsKeepTheirLayoutAndTheNewUniaaStaysApartFromTheListedOnes()
        {
            // With a null list, the helper builds a 44-byte payload.
            byte[] basePayload = PairingHelper.GenerateUniaaSkdLtkIvPayload(null);
            var used = new List<string> { "12ab000f", PairingHelper.UniaaToHexLower(basePayload) };

            byte[] shared = PairingHelper.GenerateUniaaSkdLtkIvPayloadWithSharedSuffix(basePayload, used);

            Assert.Equal(44, basePayload.Length);
            Assert.Equal(basePayload.Skip(4), shared.Skip(4));
            // The new first four bytes, read as a uint, must differ from each listed value,
            // including the base payload's own, in at least two bits; 0x12ab000e would be
            // rejected, since its XOR with 0x12ab000f is 1.
            uint uniaa = Convert.ToUInt32(PairingHelper.UniaaToHexLower(shared), 16);
            Assert.All(used, listed => Assert.True(BitOperations.PopCount(uniaa ^ Convert.ToUInt32(listed, 16)) > 1));
            // UniaaToHexLower reads only the first four bytes, so the fifth byte 0xFF is ignored.
            Assert.Equal("12ab000f", PairingHelper.UniaaToHexLower(new byte[] { 0x12, 0xAB, 0x00, 0x0F, 0xFF }));
        }
    }
}
