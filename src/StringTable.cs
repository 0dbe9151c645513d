/// <summary>
/// The program's hidden string table. Its strings stay hidden: each stands as its id, written as
/// eight upper-case hex digits, so messages, file names and compared values read as these ids.
/// </summary>
internal static class StringTable
{
    public static string GetString(int id)
    {
        return id.ToString("X8");
    }
}
