using System;

namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// Writes log lines to the console, each with its level.
    /// </summary>
    public static class Logger
    {
        public static void Log(string message, LogLevel level)
        {
            Console.WriteLine("[" + level + "] " + message);
        }
    }
}
