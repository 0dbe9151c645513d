/*
 * Packed four-byte wrapper around a single unsigned timestamp for marshaling.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DeviceTimestamp
{
    public uint Timestamp;
}
