using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DJONBJGKFBMHIINDNKALBOBJFIMEEJJIBJMA
{
    internal partial class StringDecryptor
    {
        /// <summary>
        /// An empty table means not loaded yet. DecryptString loads it whenever the length is zero.
        /// </summary>
        private static byte[] stringTable = new byte[0];
        /// <summary>
        /// Both cache arrays are created by LoadStringTable, with one element per 4 table bytes
        /// plus one.
        /// </summary>
        private static int[] cacheSlots;
        private static string[] cachedStrings;
        private static int cacheCount;
        private static IntPtr processHandle;
        private static int moduleBase32;
        private static long moduleBase64;
        private static IntPtr bytesRead;

        [DllImport("kernel32.dll")]
        private static extern IntPtr OpenProcess(uint desiredAccess, int inheritHandle, uint processId);

        [DllImport("kernel32.dll")]
        private static extern bool ReadProcessMemory(IntPtr process, IntPtr baseAddress, byte[] buffer, uint size, out IntPtr bytesRead);

        // The string protection is not reproduced here.
        private static byte[] DecryptPayload(byte[] payload) => throw new NotSupportedException();

        // The string protection is not reproduced here.
        private static SymmetricAlgorithm CreateAlgorithm() => throw new NotSupportedException();
    }
}
