/*
 * Logging and event-data types shared by the install manager and its window. Logger writes each
 * call as one line to a file. The two event-data classes carry a step's kind and message, plus the
 * final status for completion events, to EventHandler subscribers, which receive them typed as
 * plain EventArgs.
 */
using System;
using System.IO;
using IXVEVO.CommonTypes.CSI;

namespace IXVEVO.CommonTools.CSI
{
    public enum LogCat
    {
        LOGCAT_UI,
        LOGCAT_INSTALLMANAGER
    }

    public enum LogVerb
    {
        LOGVERB_FUNCTION,
        LOGVERB_ERROR
    }

    public interface ILogger
    {
        void LogVerbose(string message, LogCat category, LogVerb verbosity);
    }

    //
    // Appends one timestamped line a call to a log file, from any thread
    //
    public class Logger : ILogger
    {
        private readonly string m_logFile;
        private readonly object m_lock = new object();

        /// <summary>
        /// Creates the log file's folder at construction, resolving a relative path against the
        /// current directory first, so the first append does not fail on a missing folder.
        /// </summary>
        public Logger(string logFile)
        {
            m_logFile = logFile;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logFile)));
        }

        public void LogVerbose(string message, LogCat category, LogVerb verbosity)
        {
            // The enums print by member name, so a line holds the local time to milliseconds, then
            // for example LOGCAT_INSTALLMANAGER LOGVERB_ERROR, then the message.
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + category + " " + verbosity + " " + message + Environment.NewLine;
            // The lock serializes appends made through this instance, so lines from the install
            // manager's worker threads do not interleave.
            lock (m_lock)
            {
                File.AppendAllText(m_logFile, line);
            }
        }
    }

    //
    // Event data of a status event
    //
    public class StatusEventData : EventArgs
    {
        public StatusEventType EventType;
        public string Message;

        public StatusEventData(StatusEventType eventType, string message)
        {
            EventType = eventType;
            Message = message;
        }

        /// <summary>
        /// This is an overload beside ToString(), not an override; INSTALL with "Copied Drv\a.inf"
        /// gives "INSTALL: Copied Drv\a.inf", plus CRLF when newLine is true.
        /// </summary>
        public string ToString(bool newLine)
        {
            return EventType + ": " + Message + (newLine ? "\r\n" : "");
        }
    }

    //
    // Event data of a completion event: the step's final status
    //
    public class CompletionEventData : StatusEventData
    {
        public ReturnStatusType ReturnStatus;

        public CompletionEventData(StatusEventType eventType, ReturnStatusType returnStatus, string message)
            : base(eventType, message)
        {
            ReturnStatus = returnStatus;
        }

        public override string ToString()
        {
            // TrimEnd drops the space left by an empty message, so a success with no message
            // prints "INSTALL: FinishedSuccess" and CRLF.
            return (EventType + ": " + ReturnStatus + " " + Message).TrimEnd() + "\r\n";
        }
    }
}
