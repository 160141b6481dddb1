/*
 * Builds the 44 byte pairing payload: a 4 byte UNIAA drawn from a time-seeded Random by rejection
 * sampling, followed by SKD, LTK and IV filled from the cryptographic generator. A candidate UNIAA
 * is redrawn until it passes a set of bit-pattern rules. When a list of used values is given, it
 * must also differ from every listed value in at least two bits. The second-cycle variant replaces
 * only the UNIAA of an existing payload. UniaaToHexLower produces the same lowercase hex form that
 * the exclusion check compares against.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;

namespace WolverineV4ProPairingUtility
{
    public static class PairingHelper
    {
        // Payload layout (44 bytes): UNIAA(4) + SKD(16) + LTK(16) + IV(8)
        private const int UNIAA_LEN = 4;
        private const int SKD_LEN = 16;
        private const int LTK_LEN = 16;
        private const int IV_LEN = 8;

        /// <summary>
        /// 產生 UNIAA + SKD + LTK + IV（UNIAA 規則/ExcludeSameUniaa 與原本一致）。
        /// </summary>
        public static byte[] GenerateUniaaSkdLtkIvPayload(IList<string> existingUniaaList)
        {
            byte[] uniaa = new byte[UNIAA_LEN];
            byte[] skd = new byte[SKD_LEN];
            byte[] ltk = new byte[LTK_LEN];
            byte[] iv = new byte[IV_LEN];

            GenerateUniaa(uniaa, existingUniaaList ?? new List<string>());
            GenerateRandom(ltk);
            GenerateRandom(skd);
            GenerateRandom(iv);

            byte[] payload = new byte[UNIAA_LEN + SKD_LEN + LTK_LEN + IV_LEN];
            int offset = 0;
            Buffer.BlockCopy(uniaa, 0, payload, offset, UNIAA_LEN);
            offset += UNIAA_LEN;
            Buffer.BlockCopy(skd, 0, payload, offset, SKD_LEN);
            offset += SKD_LEN;
            Buffer.BlockCopy(ltk, 0, payload, offset, LTK_LEN);
            offset += LTK_LEN;
            Buffer.BlockCopy(iv, 0, payload, offset, IV_LEN);

            return payload;
        }

        /// <summary>
        /// 保持 SKD/LTK/IV 不變，只重新產生 UNIAA（規則/ExcludeSameUniaa 與原本一致）。
        /// existingUniaaList 必須包含「上一輪已使用的 UNIAA」，以確保兩次 pairing 的 UNIAA 不會相同。
        /// </summary>
        public static byte[] GenerateUniaaSkdLtkIvPayloadWithSharedSuffix(
            byte[] basePayload,
            IList<string> existingUniaaList)
        {
            byte[] newUniaa = new byte[UNIAA_LEN];
            GenerateUniaa(newUniaa, existingUniaaList ?? new List<string>());

            // Cloning leaves the caller's base payload unchanged, and every byte after offset 4 is
            // copied as is.
            byte[] output = (byte[])basePayload.Clone();
            Buffer.BlockCopy(newUniaa, 0, output, 0, UNIAA_LEN);
            return output;
        }

        public static string UniaaToHexLower(byte[] payload)
        {
            // Reads only the first four bytes, so a full payload yields eight lowercase hex
            // digits, such as "1a2b3c4d".
            return BitConverter.ToString(payload, 0, UNIAA_LEN).Replace("-", "").ToLowerInvariant();
        }

        private static void GenerateRandom(byte[] data)
        {
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
        }

        private static void GenerateUniaa(byte[] uniaa, IList<string> existingUniaaList)
        {
            // The loop has no attempt limit. It repeats until a candidate passes, reusing one
            // generator seeded from the current UTC ticks.
            Random random = new Random(GenerateRandomSeed());
            bool ok;

            do
            {
                for (int i = 0; i < uniaa.Length; i++)
                {
                    uniaa[i] = (byte)random.Next(0, 256);
                }

                ok = CheckUniaaRule(uniaa);
                // Exclusion is skipped for an empty list, which is the case for the first payload.
                if (ok && existingUniaaList.Count > 0)
                {
                    ok = ExcludeSameUniaa(uniaa, existingUniaaList);
                }
            }
            while (!ok);
        }

        private static int GenerateRandomSeed()
        {
            long seed = DateTime.UtcNow.Ticks;
            // Folds the 64-bit tick count by XORing its high half into its low half, then
            // truncates to int.
            return (int)(seed ^ (seed >> 32));
        }

        /// <summary>
        /// Returns false for any rejected candidate. Beyond the fixed-value checks, every byte must
        /// avoid six consecutive equal bits. The bit changes inside the four bytes (at most 28)
        /// must not exceed 24, and the top six bits of the first byte must change value at least
        /// twice.
        /// </summary>
        private static bool CheckUniaaRule(byte[] arr)
        {
            if (arr[0] == 0xFF || arr[0] == 0xFE)
            {
                return false;
            }

            bool allZero = true;
            bool allOne = true;
            for (int i = 0; i < UNIAA_LEN; i++)
            {
                if (arr[i] != 0x00)
                {
                    allZero = false;
                }

                if (arr[i] != 0x01)
                {
                    allOne = false;
                }
            }

            if (allZero || allOne)
            {
                return false;
            }

            if (arr[0] == 0xD6 && arr[1] == 0xBE && arr[2] == 0x89 && arr[3] == 0x8E)
            {
                return false;
            }

            if (arr[0] == arr[1] && arr[1] == arr[2] && arr[2] == arr[3])
            {
                return false;
            }

            for (int i = 0; i < UNIAA_LEN; i++)
            {
                for (int n = 0; n < 3; n++)
                {
                    // The masks are 0x3F, 0x7E and 0xFC, covering bits 0-5, 1-6 and 2-7. For
                    // example, 0x40 fails because 0x40 & 0x3F is zero.
                    byte pattern = (byte)(0x3F << n);
                    int result = arr[i] & pattern;
                    if (result == pattern || result == 0x00)
                    {
                        return false;
                    }
                }
            }

            int counter = 0;
            for (int i = 0; i < UNIAA_LEN; i++)
            {
                // Only the seven adjacent pairs within each byte are counted, not pairs that cross
                // byte boundaries.
                for (int n = 0; n < 7; n++)
                {
                    int current = (arr[i] >> n) & 0x01;
                    int next = (arr[i] >> (n + 1)) & 0x01;
                    if (current != next)
                    {
                        counter++;
                    }
                }
            }

            if (counter > 24)
            {
                return false;
            }

            int frequency = 0;
            // For example, a first byte of 0xF3 passes the earlier checks, but its top six bits
            // 111100 change only once, so it is rejected.
            for (int n = 0; n < 5; n++)
            {
                int current = (arr[0] >> (7 - n)) & 0x01;
                int next = (arr[0] >> (6 - n)) & 0x01;
                if (current != next)
                {
                    frequency++;
                }
            }

            if (frequency < 2)
            {
                return false;
            }

            return true;
        }

        private static bool ExcludeSameUniaa(byte[] uniaa, IList<string> existingUniaList)
        {
            string candidateHex = ToHexLower(uniaa);
            if (!CheckUniaaNotInList(existingUniaList, candidateHex))
            {
                return false;
            }

            uint candidate;
            // The candidate is always eight hex digits, read with byte 0 as the most significant
            // byte.
            if (!uint.TryParse(
                candidateHex,
                NumberStyles.HexNumber,
                CultureInfo.InvariantCulture,
                out candidate))
            {
                return false;
            }

            foreach (string existing in existingUniaList)
            {
                uint value;

                // Entries that are blank, not eight characters long, or not valid hex are skipped
                // by the bit-distance check, though the exact-match check above still saw them.
                if (string.IsNullOrWhiteSpace(existing) || existing.Length != 8)
                {
                    continue;
                }

                if (!uint.TryParse(
                    existing,
                    NumberStyles.HexNumber,
                    CultureInfo.InvariantCulture,
                    out value))
                {
                    continue;
                }

                // For example, 1a2b3c4d against 1a2b3c4c differs in one bit and is rejected, while
                // a two-bit difference is accepted.
                if (BitDifference(candidate, value) <= 1)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool CheckUniaaNotInList(IList<string> list, string candidate)
        {
            string normalizedCandidate = candidate.ToLowerInvariant();
            return list.All(x => (x ?? string.Empty).ToLowerInvariant() != normalizedCandidate);
        }

        private static int BitDifference(uint a, uint b)
        {
            uint differences = a ^ b;
            int count = 0;
            while (differences != 0)
            {
                // Clearing the lowest set bit on each pass makes the loop run once per differing
                // bit.
                differences &= differences - 1;
                count++;
            }

            return count;
        }

        private static string ToHexLower(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant();
        }
    }
}
