/*
 * Plain data records: details of a download source laid out for native marshalling, and a block's
 * size with its previous and next positions.
 */
namespace calrivio.Common
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Pack = 1 removes padding, so the marshalled size is 32 + 32 + 4 + 2 + 4 + 4 = 78 bytes, with
    /// nDownloadSpeed right after the two-byte port.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct SourceInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szVersion;
        public uint nIP;
        public ushort nPort;
        public uint nDownloadSpeed;
        public uint nUploadSpeed;
    }

    public struct BlockInfo
    {
        public uint size;
        public uint prevPos;
        public uint nextPos;
    }
}
