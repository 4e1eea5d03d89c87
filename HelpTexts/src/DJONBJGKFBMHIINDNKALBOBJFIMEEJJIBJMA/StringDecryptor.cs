using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace DJONBJGKFBMHIINDNKALBOBJFIMEEJJIBJMA
{
    internal partial class StringDecryptor
    {
        /// <summary>
        /// Entries are keyed by byte offset into the table. Later calls hit the cache, so each
        /// entry is read and decoded only once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string DecryptString(int offset)
        {
            // The table loads lazily on the first call, whatever offset was asked for.
            if (stringTable.Length == 0)
            {
                LoadStringTable(offset);
            }

            // Each table entry is a 4-byte word, so offset / 4 is its slot. A stored index of zero
            // or less counts as not cached yet.
            int slot = offset / 4;
            if (cacheSlots[slot] > 0)
            {
                return cachedStrings[cacheSlots[slot]];
            }

            // The table word is a little-endian offset from the module's load address, not from
            // the table itself.
            int entryOffset = BitConverter.ToInt32(stringTable, offset);
            // The process handle is opened once with VM-read access and reused for every later
            // read.
            if (processHandle == IntPtr.Zero)
            {
                const uint processVmRead = 16u;
                processHandle = OpenProcess(processVmRead, 1, (uint)Process.GetCurrentProcess().Id);
            }

            // Each entry starts with a 4-byte length prefix. That many payload bytes follow
            // directly after it.
            byte[] buffer = new byte[4];
            ReadImage(entryOffset, buffer);
            int length = BitConverter.ToInt32(buffer, 0);
            buffer = new byte[length];
            ReadImage(entryOffset + 4, buffer);

            string text = Encoding.Unicode.GetString(DecryptPayload(buffer));
            cacheSlots[slot] = cacheCount;
            cachedStrings[cacheCount] = text;
            cacheCount++;
            return text;
        }

        private static void ReadImage(int offset, byte[] buffer)
        {
            // The load address is chosen by pointer size. The 32-bit value is only set in 32-bit
            // processes.
            IntPtr address = IntPtr.Size == 4
                ? new IntPtr(moduleBase32 + offset)
                : new IntPtr(moduleBase64 + offset);
            ReadProcessMemory(processHandle, address, buffer, (uint)buffer.Length, out bytesRead);
        }

        private static void LoadStringTable(int offset)
        {
            Assembly assembly = typeof(StringDecryptor).Assembly;
            BinaryReader reader = new BinaryReader(assembly.GetManifestResourceStream("ad1fa496-86e9-465d-ad5f-e18a9611e72f"));
            reader.BaseStream.Position = 0L;
            byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);

            byte[] key = new byte[32];
            byte[] iv = new byte[16];

            // The token bytes fill only the odd IV positions (1, 3, … 15). The even positions stay
            // zero.
            byte[] token = assembly.GetName().GetPublicKeyToken();
            if (token != null && token.Length > 0)
            {
                for (int i = 0; i < 8; i++)
                {
                    iv[i * 2 + 1] = token[i];
                }
            }

            // Only the first 16 key bytes get the IV mixed in; the last 16 keep their initial
            // value.
            for (int i = 0; i < iv.Length; i++)
            {
                key[i] = (byte)(key[i] ^ iv[i]);
            }

            // Only offset -1 runs the CBC pass. Its output is then fed through Unscramble as well.
            if (offset == -1)
            {
                SymmetricAlgorithm algorithm = CreateAlgorithm();
                algorithm.Mode = CipherMode.CBC;
                ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv);
                MemoryStream output = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(output, decryptor, CryptoStreamMode.Write);
                cryptoStream.Write(data, 0, data.Length);
                cryptoStream.FlushFinalBlock();
                stringTable = output.ToArray();
                if (stringTable.Length > 0)
                {
                    cachedStrings = new string[stringTable.Length / 4 + 1];
                    cacheSlots = new int[stringTable.Length / 4 + 1];
                }
                output.Close();
                cryptoStream.Close();
                reader.Close();
                data = stringTable;
            }

            // Unscramble always runs, whether or not the CBC pass ran.
            stringTable = Unscramble(data, key);
            if (stringTable.Length > 0)
            {
                cachedStrings = new string[stringTable.Length / 4 + 1];
                cacheSlots = new int[stringTable.Length / 4 + 1];
            }

            if (IntPtr.Size == 4)
            {
                moduleBase32 = Marshal.GetHINSTANCE(assembly.GetModules()[0]).ToInt32();
            }
            // The 64-bit base is always stored, even when a 32-bit process also stores the 32-bit
            // one.
            moduleBase64 = Marshal.GetHINSTANCE(assembly.GetModules()[0]).ToInt64();
        }

        private static byte[] Unscramble(byte[] data, byte[] key)
        {
            // A trailing partial word is handled as one more block. For example, 10 bytes gives 2
            // full words plus a 2-byte block.
            int remainder = data.Length % 4;
            int blockCount = data.Length / 4;
            byte[] result = new byte[data.Length];
            int keyWords = key.Length / 4;
            uint state = 0u;
            if (remainder > 0)
            {
                blockCount++;
            }

            for (int block = 0; block < blockCount; block++)
            {
                // Key words repeat in a cycle. A 32-byte key gives 8 words, so block 8 reuses key
                // word 0.
                int keyOffset = block % keyWords * 4;
                int position = block * 4;
                uint keyWord = ReadUInt32(key, keyOffset);
                bool partial = block == blockCount - 1 && remainder > 0;

                uint dataWord;
                if (partial)
                {
                    dataWord = 0u;
                    for (int j = 0; j < remainder; j++)
                    {
                        if (j > 0)
                        {
                            dataWord <<= 8;
                        }
                        // The partial block reads the trailing bytes from the end of the data in
                        // reverse order. Its output, though, is written forward starting at
                        // position.
                        dataWord |= data[data.Length - (1 + j)];
                    }
                }
                else
                {
                    dataWord = ReadUInt32(data, position);
                }

                // The state carries across blocks, so each word depends on every earlier one.
                // Blocks must be processed in order from the start.
                state = Scramble(state + keyWord);
                uint plain = state ^ dataWord;

                if (partial)
                {
                    uint mask = 255u;
                    int shift = 0;
                    for (int j = 0; j < remainder; j++)
                    {
                        if (j > 0)
                        {
                            mask <<= 8;
                            shift += 8;
                        }
                        result[position + j] = (byte)((plain & mask) >> shift);
                    }
                }
                else
                {
                    result[position] = (byte)(plain & 255u);
                    result[position + 1] = (byte)((plain & 65280u) >> 8);
                    result[position + 2] = (byte)((plain & 16711680u) >> 16);
                    result[position + 3] = (byte)((plain & 4278190080u) >> 24);
                }
            }

            return result;
        }

        /// <summary>
        /// This reads the bytes little-endian, with the lowest byte at index.
        /// </summary>
        private static uint ReadUInt32(byte[] buffer, int index)
        {
            return (uint)buffer[index + 3] << 24 | (uint)buffer[index + 2] << 16 | (uint)buffer[index + 1] << 8 | buffer[index];
        }

        private static uint Scramble(uint value)
        {
            uint seedB = 332152713u;
            uint seedC = 143691907u;
            uint seedA = 1095385376u;
            uint high = seedB ^ 915829646u ^ 18644825u;
            uint low = 1098132017u ^ seedB + 761600102u;
            ulong modulus = 1485649124ul;
            seedA = (uint)(seedA * seedA % modulus);
            low = 896426u * (low & 4095u) - (low >> 12);
            high = 140336u * (high & 4095u) - (high >> 12);
            high = 34592u * high + low;
            uint divisor = (uint)((double)high / (double)seedC + seedC);
            // A zero divisor wraps to uint.MaxValue, which avoids dividing by zero below.
            if (divisor == 0u)
            {
                divisor--;
            }
            seedC = (uint)((uint)(9971d - high) / divisor + 9971ul);

            uint mixed = value;
            mixed ^= mixed >> 4;
            mixed += seedA;
            mixed ^= mixed << 5;
            mixed += seedB;
            mixed ^= mixed >> 15;
            mixed += seedC;
            mixed = ((high << 9) + high ^ seedA) - mixed;
            return value + mixed;
        }
    }
}
