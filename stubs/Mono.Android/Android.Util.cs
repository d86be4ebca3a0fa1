// Stand-in for Mono.Android's Android.Util.Log: logcat lines go to standard error.
namespace Android.Util;

public static class Log
{
    public static int Debug(string? tag, string msg) => Write('D', tag, msg);

    public static int Info(string? tag, string msg) => Write('I', tag, msg);

    public static int Error(string? tag, string msg) => Write('E', tag, msg);

    static int Write(char level, string? tag, string msg)
    {
        var line = $"{level}/{tag}: {msg}";
        Console.Error.WriteLine(line);
        return line.Length;
    }
}
