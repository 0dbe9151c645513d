/*
 * Checks that ControllerInfo converts to exactly twelve bytes and back unchanged, and that four
 * packed records keep fixed marshalled sizes.
 */
using System.Runtime.InteropServices;
using Xunit;

public class RecordTests
{
    [Fact]
    public void ControllerInfoRoundTripsThroughItsTwelveBytes()
    {
        ControllerInfo info = new ControllerInfo { ProfileId = 1, ClassCode = 3, VendorId = 0x1987, DeviceId = 0x5012, RevisionId = 9 };
        byte[] bytes = FirmwareUpdater.StructToBytes(info);
        // Multi-byte values land low byte first, so 0x1987 becomes 0x87, 0x19, and the revision 9
        // is the last byte.
        Assert.Equal(new byte[] { 1, 0, 3, 0, 0x87, 0x19, 0x12, 0x50, 0, 0, 0, 9 }, bytes);
        Assert.Equal(info, FirmwareUpdater.BytesToStruct<ControllerInfo>(bytes));
    }

    [Fact]
    public void PackedRecordsTakeTheSizesTheirCommentsState()
    {
        Assert.Equal(4, Marshal.SizeOf<ConfigRecord>());
        Assert.Equal(4, Marshal.SizeOf<DeviceTimestamp>());
        Assert.Equal(288, Marshal.SizeOf<ImageSegment>());
        Assert.Equal(2, Marshal.SizeOf<StatusWord>());
    }
}
