using System;
using System.IO;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace track.infrastructure.logging
{
    /// <summary>
    /// The application's log: a Serilog file sink in a "logs" folder beside the program. The
    /// level, the file size limit and the number of files kept can be changed before the first
    /// line is written.
    /// </summary>
    public static class AppLog
    {
        private static readonly LoggingLevelSwitch levelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);
        private static long? fileSizeLimitBytes = 10L * 1024 * 1024;
        private static int? retainedFileCountLimit = 31;
        private static Logger logger;
        private static readonly object sync = new object();

        public static Writer Log { get; } = new Writer();

        public static void SetMinimumLevel(LogEventLevel level) => levelSwitch.MinimumLevel = level;

        public static void SetFileSizeLimitBytes(long bytes) { fileSizeLimitBytes = bytes; Reset(); }

        public static void SetRetainedFileCountLimit(int count) { retainedFileCountLimit = count; Reset(); }

        private static void Reset()
        {
            lock (sync) { logger?.Dispose(); logger = null; }
        }

        private static Logger Logger
        {
            get
            {
                lock (sync)
                {
                    if (logger == null)
                    {
                        string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                        logger = new LoggerConfiguration()
                            .MinimumLevel.ControlledBy(levelSwitch)
                            .WriteTo.File(Path.Combine(folder, "log-.txt"), rollingInterval: RollingInterval.Day,
                                fileSizeLimitBytes: fileSizeLimitBytes, rollOnFileSizeLimit: true,
                                retainedFileCountLimit: retainedFileCountLimit)
                            .CreateLogger();
                    }
                    return logger;
                }
            }
        }

        public class Writer
        {
            public void Info(string message) => Logger.Information(message);
            public void Debug(string message) => Logger.Debug(message);
            public void Warn(string message) => Logger.Warning(message);
            public void Error(string message, Exception exception) => Logger.Error(exception, message);
        }
    }
}
