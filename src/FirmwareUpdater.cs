/*
 * Runs a firmware update on a controller through a native PCIe library. Main loads an embedded
 * image and passes it to RunFirmwareUpdate. That method writes three embedded support files if
 * they are absent, probes ports for a controller and reads its identify data. It checks revision
 * and model, then downloads and commits the image, trying each step up to three times. Progress
 * goes to a timestamped log file and the console. The result is a small integer code that Main
 * returns as the process exit code.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

internal sealed class FirmwareUpdater
{
    [DllImport("User32.dll", EntryPoint = "FindWindow")]
    private static extern IntPtr FindWindow(string className, string windowName);

    [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
    private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

    [DllImport("User32.dll", EntryPoint = "SendMessage")]
    private static extern int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

    [DllImport("User32.dll", EntryPoint = "ShowWindow")]
    private static extern bool ShowWindow(IntPtr hWnd, int command);

    /// <summary>
    /// In the calls RunFirmwareUpdate makes, a return of 0 counts as success and any other value as
    /// failure.
    /// </summary>
    [DllImport("pcie_dll.dll", EntryPoint = "Read_System_Info_5012", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Read_System_Info_5012(byte port, int slot, byte[] buffer, uint length);

    [DllImport("pcie_dll.dll", EntryPoint = "Vuc_Identify_5012", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Vuc_Identify_5012(byte port, int slot, byte option1, byte option2, byte[] buffer, uint length);

    [DllImport("pcie_dll.dll", EntryPoint = "Identify_Controller", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Identify_Controller(byte port, int slot, byte[] buffer);

    [DllImport("pcie_dll.dll", EntryPoint = "Read_Infoblock_5008", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Read_Infoblock_5008(byte port, int slot, byte[] buffer, uint length);

    [DllImport("pcie_dll.dll", EntryPoint = "Firmware_Commit", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Firmware_Commit(byte port, int slot, byte firmwareSlot, byte commitAction);

    [DllImport("pcie_dll.dll", EntryPoint = "Firmware_Download", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Firmware_Download(byte port, int slot, byte[] image, uint length);

    /// <summary>
    /// Hashes count 32-bit words starting from seed; ComputeCrc chains blocks by passing each
    /// result back in as the next seed.
    /// </summary>
    [DllImport("pcie_dll.dll", EntryPoint = "Calculate_Crc", CallingConvention = CallingConvention.Cdecl)]
    public static extern uint Calculate_Crc(uint[] words, uint count, uint seed);

    [DllImport("pcie_dll.dll", EntryPoint = "Write_Infoblock_5008", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Write_Infoblock_5008(byte port, int slot, byte[] buffer, uint length);

    [DllImport("pcie_dll.dll", EntryPoint = "Handshake_5008", CallingConvention = CallingConvention.Cdecl)]
    public static extern int Handshake_5008(byte port, int slot, byte option1, byte option2, int value);

    /// <summary>
    /// Returns 0 without using the message, so the status flow of its callers never depends on it.
    /// </summary>
    public static int Acknowledge(string message)
    {
        return 0;
    }

    /// <summary>
    /// Appends the message with a timestamp prefix to the log file, then echoes it unprefixed to
    /// the console.
    /// </summary>
    public static int LogToFile(string message)
    {
        File.AppendAllText(StringTable.GetString(1806840798), DateTime.Now.ToString(StringTable.GetString(1806840781)) + message);
        Console.WriteLine(message);
        return 0;
    }

    /// <summary>
    /// Covers only whole 512-byte blocks (length / 512), so for length 1300 it hashes bytes 0 to
    /// 1023 and ignores the last 276; data must hold at least that many bytes.
    /// </summary>
    public static uint ComputeCrc(byte[] data, uint length)
    {
        uint[] words = new uint[128];
        uint crc = 0u;
        for (uint block = 0u; block < length / 512u; block++)
        {
            uint offset = block * 512u;
            for (int index = 0; index < 128; index++)
            {
                words[index] = 0u;
            }
            for (int position = 0; position < 512; position += 4)
            {
                long start = offset + position;
                // Assembles four bytes little-endian, so bytes 01 02 03 04 become 0x04030201.
                uint word = ((uint)data[start + 3] << 24) + ((uint)data[start + 2] << 16) + ((uint)data[start + 1] << 8) + data[start];
                words[position / 4] = word;
            }
            // The running crc is the seed for the next block, so block order changes the result.
            crc = Calculate_Crc(words, 128u, crc);
        }
        return crc;
    }

    /// <summary>
    /// Pins the array so the GC cannot move it while PtrToStructure reads; data must be at least
    /// Marshal.SizeOf(T) bytes long.
    /// </summary>
    public static T BytesToStruct<T>(byte[] data) where T : struct
    {
        GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
        T result = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
        handle.Free();
        return result;
    }

    public static byte[] StructToBytes<T>(T value)
    {
        // The unmanaged size of T sets the buffer length, for example 288 bytes for ImageSegment.
        int size = Marshal.SizeOf(value);
        byte[] buffer = new byte[size];
        GCHandle handle = default(GCHandle);
        try
        {
            handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            // fDeleteOld is false because the buffer is new and holds nothing to release.
            Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
        }
        finally
        {
            // The finally block frees the pin even if marshaling throws; IsAllocated guards the
            // case where Alloc itself failed.
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }
        return buffer;
    }

    public static int RunFirmwareUpdate(byte port, int slot, byte[] image, byte commitAction)
    {
        // 255 marks "no controller found" until the probe loop below sets a real port, so the
        // incoming port value is not used.
        port = 255;
        byte[] identify = new byte[4096];
        File.AppendAllText(StringTable.GetString(1806840798), DateTime.Now.ToString(StringTable.GetString(1806840781)) + StringTable.GetString(1806840812));
        try
        {
            // Each support file is written only if missing, and any I/O failure ends the run with
            // code 3.
            if (!File.Exists(StringTable.GetString(1806840733)))
            {
                File.WriteAllBytes(StringTable.GetString(1806840733), Resources.GetLibraryBytes());
            }
            if (!File.Exists(StringTable.GetString(1806840704)))
            {
                File.WriteAllBytes(StringTable.GetString(1806840704), Resources.GetDriverBytes());
            }
            if (!File.Exists(StringTable.GetString(1806840759)))
            {
                File.WriteAllBytes(StringTable.GetString(1806840759), Resources.GetHelperBytes());
            }
        }
        catch (Exception)
        {
            LogToFile(StringTable.GetString(1806840666));
            LogToFile(StringTable.GetString(1806840648));
            return 3;
        }

        Console.WriteLine(StringTable.GetString(1806840640));
        // Probes ports 0 through 7 and keeps the first one whose identify call returns 0.
        for (int index = 0; index < 8; index++)
        {
            if (Identify_Controller((byte)index, slot, identify) == 0)
            {
                port = (byte)index;
                break;
            }
        }
        if (port == 255)
        {
            Acknowledge(StringTable.GetString(1806840601));
            LogToFile(StringTable.GetString(1806840666));
            LogToFile(StringTable.GetString(1806840648));
            LogToFile(StringTable.GetString(1806840639));
            return 3;
        }

        // Bytes 4 to 23 hold the serial number; each byte is cast straight to a char, and space
        // padding is trimmed.
        string serialNumber = string.Empty;
        for (int index = 0; index < 20; index++)
        {
            serialNumber = serialNumber + (char)identify[4 + index];
        }
        serialNumber = serialNumber.Trim(' ');

        string model = string.Empty;
        // Bytes 24 to 63 hold the 40-character model string.
        for (int index = 0; index < 40; index++)
        {
            model = model + (char)identify[24 + index];
        }
        model = model.Trim(' ');

        // Bytes 64 to 71 give the revision; it is not trimmed, so the comparisons below must match
        // all eight characters, padding included.
        string firmwareRevision = string.Empty;
        for (int index = 0; index < 8; index++)
        {
            firmwareRevision = firmwareRevision + (char)identify[64 + index];
        }

        // This revision ends the run with code 4 before any download happens.
        if (firmwareRevision == StringTable.GetString(1806840629))
        {
            Acknowledge(StringTable.GetString(1806840612) + firmwareRevision);
            LogToFile(StringTable.GetString(1806840571) + firmwareRevision);
            LogToFile(StringTable.GetString(1806840561));
            LogToFile(StringTable.GetString(1806840639) + serialNumber);
            return 4;
        }
        // Any revision other than the accepted one is rejected with code 3.
        if (firmwareRevision != StringTable.GetString(1806840553))
        {
            Acknowledge(StringTable.GetString(1806840472) + firmwareRevision);
            LogToFile(StringTable.GetString(1806840666));
            LogToFile(StringTable.GetString(1806840648));
            LogToFile(StringTable.GetString(1806840639) + serialNumber);
            return 3;
        }
        // The model must contain at least one of two substrings.
        if (!model.Contains(StringTable.GetString(1806840507)) && !model.Contains(StringTable.GetString(1806840409)))
        {
            Acknowledge(StringTable.GetString(1806840447) + model);
            LogToFile(StringTable.GetString(1806840666));
            LogToFile(StringTable.GetString(1806840648));
            LogToFile(StringTable.GetString(1806840639) + serialNumber);
            return 3;
        }

        Acknowledge(StringTable.GetString(1806840342));
        int attempts = 0;
        // Allows three tries in all: attempts reaches 1, 2 and 3 after the first three failures,
        // and the third failure returns code 2.
        while (Firmware_Download(port, slot, image, (uint)image.Length) != 0)
        {
            Acknowledge(StringTable.GetString(1806840382));
            attempts++;
            if (attempts == 3)
            {
                LogToFile(StringTable.GetString(1806840283));
                LogToFile(StringTable.GetString(1806840278));
                LogToFile(StringTable.GetString(1806840639) + serialNumber);
                return 2;
            }
        }

        Acknowledge(StringTable.GetString(1806840270));
        attempts = 0;
        // Commits to firmware slot 0 with the caller's commit action, retrying on the same
        // three-try rule as the download.
        while (Firmware_Commit(port, slot, 0, commitAction) != 0)
        {
            Acknowledge(StringTable.GetString(1806840304));
            attempts++;
            if (attempts == 3)
            {
                LogToFile(StringTable.GetString(1806840283));
                LogToFile(StringTable.GetString(1806840278));
                LogToFile(StringTable.GetString(1806840639) + serialNumber);
                return 2;
            }
        }

        Acknowledge(StringTable.GetString(1806840223));
        LogToFile(StringTable.GetString(1806840255));
        LogToFile(StringTable.GetString(1806840234));
        LogToFile(StringTable.GetString(1806840639) + serialNumber);
        // Codes so far: 1 means success, 2 means the download or commit failed, 3 means a setup,
        // probe, revision or model check failed, and 4 means the revision matched the one that
        // stops early.
        return 1;
    }

    private static int Main(string[] args)
    {
        int port = -1;
        // mode is assigned the value it is compared with next, so the update branch runs.
        string mode = StringTable.GetString(1806840226);
        int result = 3;
        if (mode == StringTable.GetString(1806840226) || mode == StringTable.GetString(1806840154))
        {
            byte[] image = Resources.GetImageData();
            // (byte)-1 is 255, but RunFirmwareUpdate overwrites the port anyway; the slot is 3 and
            // the commit action is 1.
            result = RunFirmwareUpdate((byte)port, 3, image, 1);
        }
        try
        {
            // Deletes the file written from GetLibraryBytes; an error here is swallowed so the
            // update result still becomes the exit code.
            if (File.Exists(StringTable.GetString(1806840733)))
            {
                File.Delete(StringTable.GetString(1806840733));
            }
        }
        catch (Exception)
        {
        }
        return result;
    }
}
