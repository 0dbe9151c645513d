/*
 * Byte-packed 12-byte identity record; Pack = 1 keeps the ushort IDs at offsets 4, 6 and 8 with no
 * padding.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ControllerInfo
{
    public byte ProfileId;
    public byte Revision;
    public byte ClassCode;
    public byte SubClassCode;
    public ushort VendorId;
    public ushort DeviceId;
    public ushort SubsystemId;
    public byte ProgrammingInterface;
    public byte RevisionId;
}
