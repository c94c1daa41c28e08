using System;

/// <summary>
/// Writes diagnostics to standard error.
/// </summary>
public static class ErrorLogger
{
    public static void Log(string format, params object[] args)
    {
        Console.Error.WriteLine(args.Length == 0 ? format : string.Format(format, args));
    }
}
