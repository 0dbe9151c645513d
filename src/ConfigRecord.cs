/// <summary>
/// Pack = 1 gives 1 + 3 = 4 bytes.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct ConfigRecord
{
    public byte Command;
    /// <summary>
    /// Arguments is marshaled as exactly 3 inline bytes.
    /// </summary>
    [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] Arguments;
}
