// Stand-in for the console's LogLib: writes each log line to standard error.
using System;

namespace LogLib
{
    public enum SUB_LOG_TYPE { COM, DEBUG, EXCEPTION }

    public enum LogLevel { Debug, Info, Error }

    public static class LogManager
    {
        public static void OutputDebugString(int level, SUB_LOG_TYPE type, string message)
        {
            Console.Error.WriteLine("[{0}:{1}] {2}", type, level, message);
        }

        public static void OutputDebugString(SUB_LOG_TYPE type, LogLevel level, string message)
        {
            Console.Error.WriteLine("[{0}:{1}] {2}", type, level, message);
        }
    }
}
