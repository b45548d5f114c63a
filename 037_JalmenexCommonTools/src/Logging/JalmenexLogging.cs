using System;
using System.Globalization;
using System.IO;
using System.Text;
using Jalmenex.Configuration;

namespace Jalmenex.Common.Tools.Logging
{
    /// <summary>
    /// Appends one line per call to a daily file in the "Log" subfolder of each log folder: the
    /// application log, the sniffer journal and the watch journal each have their own folder.
    /// </summary>
    public static class JalmenexLogging
    {
        private const string LogSubfolder = "Log";
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Read once from Config when the type loads. ReconfigLoggers replaces them later.
        /// </summary>
        private static string _logPath = Config.LoggingPath;
        private static string _snifferPath = Config.SnifferLoggingPath;
        private static string _watchPath = Config.WatchLoggingPath;
        private static StreamWriter _snifferWriter;

        /// <summary>
        /// Takes effect from the next write. A sniffer file already held open stays in use until
        /// UnLockSnifferLogFile.
        /// </summary>
        public static void ReconfigLoggers(string logPath, string snifferLogPath, string watchLogPath)
        {
            lock (SyncRoot)
            {
                _logPath = logPath;
                _snifferPath = snifferLogPath;
                _watchPath = watchLogPath;
            }
        }

        public static void LogTraceMessage(Type type, string method, string info, string message, string extra = "")
        {
            WriteMessage("TRACE", type, method, info, message, extra, null);
        }

        public static void LogDebugMessage(Type type, string method, string info, string message, string extra = "")
        {
            WriteMessage("DEBUG", type, method, info, message, extra, null);
        }

        public static void LogInfoMessage(Type type, string method, string info, string message, string extra = "")
        {
            WriteMessage("INFO", type, method, info, message, extra, null);
        }

        public static void LogWarnMessage(Type type, string method, string info, string message, string extra = "")
        {
            WriteMessage("WARN", type, method, info, message, extra, null);
        }

        public static void LogErrorMessage(Type type, string method, string info, string message, string extra = "")
        {
            WriteMessage("ERROR", type, method, info, message, extra, null);
        }

        public static void LogInfoException(Type type, string method, string info, Exception exception, string extra = "")
        {
            // A null exception leaves the message field empty.
            WriteMessage("INFO", type, method, info, exception?.Message, extra, exception);
        }

        public static void LogErrorException(Type type, string method, string info, Exception exception, string extra = "")
        {
            WriteMessage("ERROR", type, method, info, exception?.Message, extra, exception);
        }

        public static void LogErrorException(Type type, string method, string info, string message, Exception exception, string extra = "")
        {
            WriteMessage("ERROR", type, method, info, message, extra, exception);
        }

        public static void LogMethodStartingFinished(Type type, string method, string info = "", bool starting = true)
        {
            WriteMessage("TRACE", type, method, info, starting ? "Starting" : "Finished", string.Empty, null);
        }

        public static void LogElapsedTime(Type type, string method, TimeSpan elapsed)
        {
            WriteMessage("TRACE", type, method, string.Empty, "Elapsed " + elapsed, string.Empty, null);
        }

        public static void LogWatch(string time, string name, string value, string source)
        {
            lock (SyncRoot)
            {
                AppendLine(_watchPath, string.Join("\t", time, name, value, source));
            }
        }

        public static void LogSnifferPacket(object index, object time, string sourceInterface, string receiverInterface,
            string protocol, object messageLength, string messageType, string information, string rawData, string description)
        {
            // Tab-separated. Object fields are written with ToString, and nulls become empty
            // fields.
            var line = string.Join("\t", index, time, sourceInterface, receiverInterface, protocol, messageLength,
                messageType, information, rawData, description);
            lock (SyncRoot)
            {
                // While a session holds the file, lines go through the open writer. Otherwise each
                // line opens, appends to and closes the file.
                if (_snifferWriter != null)
                    _snifferWriter.WriteLine(line);
                else
                    AppendLine(_snifferPath, line);
            }
        }

        /// <summary>
        /// Keeps the sniffer journal open for the length of a sniffer session; other programs can
        /// still read it.
        /// </summary>
        public static void LockSnifferLogFile()
        {
            lock (SyncRoot)
            {
                // A repeated call keeps the first writer.
                if (_snifferWriter != null)
                    return;
                // The file name is fixed when the file opens, so a session that runs past midnight
                // keeps writing to the first day's file. Unlike AppendLine, a failure to open
                // reaches the caller.
                var stream = new FileStream(GetFilePath(_snifferPath), FileMode.Append, FileAccess.Write, FileShare.Read);
                _snifferWriter = new StreamWriter(stream, Encoding.UTF8) { AutoFlush = true };
            }
        }

        public static void UnLockSnifferLogFile()
        {
            lock (SyncRoot)
            {
                _snifferWriter?.Dispose();
                _snifferWriter = null;
            }
        }

        private static void WriteMessage(string level, Type type, string method, string info, string message, string extra, Exception exception)
        {
            // Fields are local time with milliseconds, level, type name, method, info, message and
            // extra. A null type gives an empty field.
            var line = string.Join("|", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
                level, type?.FullName, method, info, message, extra);
            // The exception's full text, with its stack trace, follows on its own lines.
            if (exception != null)
                line += Environment.NewLine + exception;
            lock (SyncRoot)
            {
                AppendLine(_logPath, line);
            }
        }

        /// <summary>
        /// Only IO and access errors are swallowed. Others, such as an invalid path, still reach
        /// the caller.
        /// </summary>
        private static void AppendLine(string folder, string line)
        {
            try
            {
                File.AppendAllText(GetFilePath(folder), line + Environment.NewLine, Encoding.UTF8);
            }
            catch (IOException)
            {
                // A log that cannot be written must not break the caller.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private static string GetFilePath(string folder)
        {
            var directory = Path.Combine(folder, LogSubfolder);
            Directory.CreateDirectory(directory);
            // One file per local day, named in yyyy-MM-dd form.
            return Path.Combine(directory, DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".log");
        }
    }
}
