/*
 * Packed two-byte wrapper around a single unsigned status code for marshaling.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct StatusWord
{
    public ushort StatusCode;
}
