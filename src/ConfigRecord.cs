/*
 * Packed four-byte record: one command byte, then three argument bytes.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ConfigRecord
{
    public byte Command;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] Arguments;
}
