/// <summary>
/// Pack = 1 makes this exactly 2 bytes.
/// </summary>
[global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct StatusWord
{
    public ushort StatusCode;
}
