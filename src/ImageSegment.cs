/*
 * Packed 288-byte record: two 32-bit block fields, seven one-byte header fields, then a fixed
 * 273-byte payload.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ImageSegment
{
    public uint BlockOffset;
    public uint BlockSize;
    public byte Opcode;
    public byte Status;
    public byte Flags;
    public byte Reserved;
    public byte Channel;
    public byte Length;
    public byte Checksum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 273)]
    public byte[] Payload;
}
