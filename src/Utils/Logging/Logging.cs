/*
 * Gives the program one logging path. LoggerEngine.Log turns each call into a LogItem stamped with
 * the local time, the engine's code and a return code of base plus event ID. It appends the entry
 * as one tab-separated line to the engine's file, under a lock that every engine in the process
 * shares. It then raises the matching event on EventSender: Informational raises Result, and
 * Notify, Warning and Error raise the events of the same name. Normal and Debug entries only reach
 * the file. The LogItem given to listeners is the same object the call returns.
 */
using System;
using System.IO;
using IXVEVO.Vision.Models.DNA;

namespace IXVEVO.Vision.Utils.Logging
{
    public enum LogSeverity
    {
        Error,
        Warning,
        Informational,
        Notify,
        Normal,
        Debug,
        MethodCall,
    }

    public static class LoggerInfo
    {
        public const string Code = "Devices";
    }

    public static class LoggerTags
    {
        /// <summary>
        /// Compared with a lower-cased status, so it stays lower-case.
        /// </summary>
        public const string Unknown = "unknown";
        public const string UIDisplay = "UIDisplay";
    }

    /// <summary>
    /// One log entry or action result.
    /// </summary>
    public class LogItem
    {
        public LogSeverity Severity { get; set; } = LogSeverity.Normal;
        public string LogMessage { get; set; } = string.Empty;
        /// <summary>
        /// Set by LoggerEngine.Log from DateTime.Now in the round-trip "O" format, which keeps the
        /// local UTC offset and seven fractional-second digits.
        /// </summary>
        public string TimeStamp { get; set; } = string.Empty;
        public string Component { get; set; } = string.Empty;
        /// <summary>
        /// Decimal text of the engine's returnCodeBase plus the event ID; for example, base 1000
        /// with event 5 gives "1005".
        /// </summary>
        public string ReturnCode { get; set; } = string.Empty;
        public object Data { get; set; }
        /// <summary>
        /// Set independently of Data; nothing checks that it matches Data's runtime type.
        /// </summary>
        public Type DataType { get; set; }
        /// <summary>
        /// Carried to listeners only; the file line does not include it.
        /// </summary>
        public int PercentComplete { get; set; }
    }

    public class LoggerEventArgs : EventArgs
    {
        public LoggerEventArgs(LogItem resultItem)
        {
            ResultItem = resultItem;
        }

        public LogItem ResultItem { get; }
    }

    /// <summary>
    /// The events a logger raises, and the raisers that forward an entry to them.
    /// </summary>
    public class LoggerEventSvc
    {
        /// <summary>
        /// Raised for Informational entries; LoggerEngine.Log never raises PercentageUpdate, so
        /// only a direct OnPercentageUpdate call does.
        /// </summary>
        public event EventHandler<LoggerEventArgs> Result;
        public event EventHandler<LoggerEventArgs> Notify;
        public event EventHandler<LoggerEventArgs> Error;
        public event EventHandler<LoggerEventArgs> Warning;
        public event EventHandler<LoggerEventArgs> PercentageUpdate;

        /// <summary>
        /// With no subscribers these raisers do nothing. Handlers run synchronously on the logging
        /// thread, so an exception from a handler leaves Log after the line has already been
        /// written.
        /// </summary>
        public void OnResult(LoggerEventArgs logArgs) => Result?.Invoke(this, logArgs);
        public void OnNotify(LoggerEventArgs logArgs) => Notify?.Invoke(this, logArgs);
        public void OnError(LoggerEventArgs logArgs) => Error?.Invoke(this, logArgs);
        public void OnWarning(LoggerEventArgs logArgs) => Warning?.Invoke(this, logArgs);
        public void OnPercentageUpdate(LoggerEventArgs logArgs) => PercentageUpdate?.Invoke(this, logArgs);
    }

    public interface ILogger
    {
        LoggerEventSvc EventSender { get; }
        LogItem Log(LogSeverity severity, int eventID, string message, object data, Type dataType, int percentComplete);
        LogItem Normal(int eventID, string message, int percentComplete = 0);
        LogItem Notify(int eventID, string message, object data, Type dataType, int percentComplete);
        LogItem Error(int eventID, string message);
        LogItem Dbg1(int eventID, string message);
        LogItem Dbg2(int eventID, string message);
        LogItem Dbg3(int eventID, string message);
    }

    /// <summary>
    /// Writes every entry as a line to its log file, which many loggers in many threads may share,
    /// and raises results (informational entries), notifications, warnings and errors on
    /// EventSender. An entry's return code is the logger's base code plus its event ID.
    /// </summary>
    public class LoggerEngine : ILogger
    {
        /// <summary>
        /// Static, so every LoggerEngine in the process serializes its appends through it, even
        /// engines writing different files; it does not coordinate with other processes.
        /// </summary>
        private static readonly object FileLock = new object();
        private readonly string loggerCode;
        private readonly string logFile;
        private readonly int returnCodeBase;

        /// <param name="logFile">The file to write; blank for LocalApplicationData + AppData.PathLogFileSE.</param>
        public LoggerEngine(string loggerCode, string logFile, int returnCodeBase)
        {
            this.loggerCode = loggerCode;
            // Only a value equal to Constants.BlankSpace selects the default path. That path is
            // plain string concatenation, so no separator is added between the folder and
            // AppData.PathLogFileSE.
            this.logFile = logFile != Constants.BlankSpace ? logFile : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppData.PathLogFileSE;
            this.returnCodeBase = returnCodeBase;
            // Resolving to a full path first means a bare file name still has a directory.
            // CreateDirectory does nothing if the directory exists, and it lets the first append
            // succeed on a fresh machine.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.logFile)));
        }

        public LoggerEventSvc EventSender { get; } = new LoggerEventSvc();

        public LogItem Log(LogSeverity severity, int eventID, string message, object data, Type dataType, int percentComplete)
        {
            // The return code is plain int addition, so in the default unchecked context it wraps
            // on overflow rather than throwing.
            LogItem entry = new LogItem
            {
                Severity = severity,
                LogMessage = message,
                TimeStamp = DateTime.Now.ToString("O"),
                Component = loggerCode,
                ReturnCode = (returnCodeBase + eventID).ToString(),
                Data = data,
                DataType = dataType,
                PercentComplete = percentComplete,
            };
            // The lock covers only the append; events are raised after it is released, so a slow
            // handler does not hold up other writers.
            lock (FileLock)
            {
                // Fields are timestamp, severity name, engine code, return code and message; Data
                // and PercentComplete are not written.
                File.AppendAllText(logFile, string.Join("\t", entry.TimeStamp, severity, loggerCode, entry.ReturnCode, message) + Environment.NewLine);
            }

            LoggerEventArgs logArgs = new LoggerEventArgs(entry);
            // Any severity without a case here, such as Normal, Debug or MethodCall, raises no
            // event.
            switch (severity)
            {
                case LogSeverity.Informational:
                    EventSender.OnResult(logArgs);
                    break;
                case LogSeverity.Notify:
                    EventSender.OnNotify(logArgs);
                    break;
                case LogSeverity.Warning:
                    EventSender.OnWarning(logArgs);
                    break;
                case LogSeverity.Error:
                    EventSender.OnError(logArgs);
                    break;
            }
            // Returned for every severity, so a caller can use the entry whether or not an event
            // fired.
            return entry;
        }

        public LogItem Normal(int eventID, string message, int percentComplete = 0) => Log(LogSeverity.Normal, eventID, message, null, null, percentComplete);

        public LogItem Notify(int eventID, string message, object data, Type dataType, int percentComplete) => Log(LogSeverity.Notify, eventID, message, data, dataType, percentComplete);

        public LogItem Error(int eventID, string message) => Log(LogSeverity.Error, eventID, message, null, null, 0);

        /// <summary>
        /// Dbg1, Dbg2 and Dbg3 behave identically: each logs at Debug severity with no data and
        /// zero percent.
        /// </summary>
        public LogItem Dbg1(int eventID, string message) => Log(LogSeverity.Debug, eventID, message, null, null, 0);

        public LogItem Dbg2(int eventID, string message) => Log(LogSeverity.Debug, eventID, message, null, null, 0);

        public LogItem Dbg3(int eventID, string message) => Log(LogSeverity.Debug, eventID, message, null, null, 0);
    }
}
