/*
 * Runs the built updater as a separate dotnet process, passing device details through PCIE_DLL_*
 * environment variables, then checks its exit code and the files left in its working folder. Each
 * run gets a fresh temporary folder, so outputs never mix between cases. The CRC test instead
 * calls ComputeCrc directly.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

public class UpdateTests
{
    /// <summary>
    /// Starts the built program in a fresh working folder on the stand-in drive, set as its
    /// environment variables, and returns the folder and the exit code.
    /// </summary>
    private static (string Folder, int ExitCode) Update(string port, string firmware, string model, int downloadFails = 0, int commitFails = 0)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder };
        start.ArgumentList.Add(typeof(FirmwareUpdater).Assembly.Location);
        // Dropping any inherited port means a null argument really leaves the variable unset.
        start.Environment.Remove("PCIE_DLL_PORT");
        if (port != null)
        {
            start.Environment["PCIE_DLL_PORT"] = port;
        }
        start.Environment["PCIE_DLL_SERIAL"] = "SN42";
        start.Environment["PCIE_DLL_MODEL"] = model;
        start.Environment["PCIE_DLL_FIRMWARE"] = firmware;
        start.Environment["PCIE_DLL_DOWNLOAD_FAILS"] = downloadFails.ToString();
        start.Environment["PCIE_DLL_COMMIT_FAILS"] = commitFails.ToString();
        // Keeping the flash file inside the run's folder lets the success test read back what was
        // written.
        start.Environment["PCIE_DLL_FLASH"] = Path.Combine(folder, "flash");
        using Process process = Process.Start(start);
        // ExitCode can only be read once the process has ended.
        process.WaitForExit();
        return (folder, process.ExitCode);
    }

    [Fact]
    public void UpdateFlashesTheEmbeddedImageAndExitsOne()
    {
        (string folder, int exitCode) = Update("2", "6BB232E9", "NVMe 6BB232BB 1TB");
        Assert.Equal(1, exitCode);
        Assert.Equal(Resources.GetImageData(), File.ReadAllBytes(Path.Combine(folder, "flash")));
        // File names are string-table ids, and this one must end with the serial set above.
        Assert.EndsWith("SN42", File.ReadAllText(Path.Combine(folder, "6BB233DE")));
        Assert.False(File.Exists(Path.Combine(folder, "6BB2339D")));
        Assert.True(File.Exists(Path.Combine(folder, "6BB23380")));
        Assert.True(File.Exists(Path.Combine(folder, "6BB233B7")));
    }

    /// <summary>
    /// Each row changes the success inputs: no port, other firmware or another model give 3 or 4,
    /// and three failures give 2, while two of each, on port 7 with another model, still give 1.
    /// </summary>
    [Theory]
    [InlineData(null, "6BB232E9", "NVMe 6BB232BB", 0, 0, 3)]
    [InlineData("2", "6BB23335", "NVMe 6BB232BB", 0, 0, 4)]
    [InlineData("2", "6BB232E8", "NVMe 6BB232BB", 0, 0, 3)]
    [InlineData("2", "6BB232E9", "NVMe 6BB232BC", 0, 0, 3)]
    [InlineData("2", "6BB232E9", "NVMe 6BB232BB", 3, 0, 2)]
    [InlineData("2", "6BB232E9", "NVMe 6BB232BB", 0, 3, 2)]
    [InlineData("7", "6BB232E9", "NVMe 6BB23259", 2, 2, 1)]
    public void UpdateExitsWithItsOutcome(string port, string firmware, string model, int downloadFails, int commitFails, int expected)
    {
        Assert.Equal(expected, Update(port, firmware, model, downloadFails, commitFails).ExitCode);
    }

    [Fact]
    public void CrcCoversOnlyWholeBlocks()
    {
        byte[] data = new byte[1300];
        for (int index = 0; index < data.Length; index++)
        {
            // The byte cast wraps, so index 9 gives 286, stored as 30.
            data[index] = (byte)(index * 31 + 7);
        }
        // zlib.crc32 of the first 1024 bytes, worked out in Python.
        Assert.Equal(0x7C321B5Du, FirmwareUpdater.ComputeCrc(data, 1300u));
    }
}
