using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DJONBJGKFBMHIINDNKALBOBJFIMEEJJIBJMA
{
    internal partial class JFAPANBDMFNIMDDBPFHCFKOMCCLLGBFGBNMH
    {
        private static byte[] ToGatkDwM = new byte[0];
        private static int[] twFHJo2hv;
        private static object GtHhE0yTv;
        private static int MtFGBc19d;
        private static IntPtr hdcU26aQH;
        private static int lQeBFJKw0;
        private static long BSbZ4ELw9;
        private static IntPtr fHD5AcSGy;

        [DllImport("kernel32.dll", EntryPoint = "OpenProcess")]
        private static extern IntPtr KPPANNBFDKJKFPLPLGLNBANHJJPOLDHJHLCE(uint desiredAccess, int inheritHandle, uint processId);

        [DllImport("kernel32.dll", EntryPoint = "ReadProcessMemory")]
        private static extern bool OPAEDLGODLCIJBJELKJLAFFOLLGAOHINNIOC(IntPtr process, IntPtr baseAddress, byte[] buffer, uint size, out IntPtr bytesRead);

        // The string protection is not reproduced here.
        private static byte[] EJIEADMBDJJDBNBKLEBAKEJCBOOMBMKAEBIK(byte[] payload) => throw new NotSupportedException();

        // The string protection is not reproduced here.
        private static SymmetricAlgorithm NCAIBBILHJAAALJHJOMAAKEAKOANAFJBFMBM() => throw new NotSupportedException();
    }
}
