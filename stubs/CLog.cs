// Stand-in for the logging library that MasterVolume calls, which can't be had here: each entry
// is written as one line to standard error.
namespace Evritra.TELREVEX.Core.Logging
{
    using System;

    public static class CLog
    {
        public static void writeError(string message, string method, long code, object context, object data)
        {
            Console.Error.WriteLine("ERROR " + method + ": " + message);
        }

        public static void writeException(string message, string method, Exception exception, long code, object context, object data)
        {
            Console.Error.WriteLine("EXCEPTION " + method + ": " + message + ": " + exception.Message);
        }
    }
}
