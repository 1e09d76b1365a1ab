using System;
using System.IO;
using System.Runtime.CompilerServices;
using App.Printing;
using Custom.RaldeRioAPI;

namespace App.Printing
{
    /// <summary>
    /// Writes the wrapper's log file: one line a call, up to the verbosity the wrapper was made with.
    /// </summary>
    internal class Logger
    {
        #region Levels

        internal const RaldeRioAPIWrap.CcwLogVerbosity ErrorLevel = RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_ERROR;
        internal const RaldeRioAPIWrap.CcwLogVerbosity Info = RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_INFO;
        internal const RaldeRioAPIWrap.CcwLogVerbosity Functions = RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_FUNCTIONS;
        internal const RaldeRioAPIWrap.CcwLogVerbosity Debug = RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_DEBUG;

        #endregion

        #region Private members

        private static readonly object s_lock = new object();
        private static RaldeRioAPIWrap.CcwLogVerbosity s_verbosity = RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_DISABLED;
        private static string s_logFilePath = null;

        #endregion

        /// <summary>
        /// Starts logging to a new file with a date-time stamp in the given folder,
        /// or stops logging when the verbosity is CCW_LOG_DISABLED or no folder is given.
        /// </summary>
        internal static void Start(RaldeRioAPIWrap.CcwLogVerbosity verbosity, string folderPath)
        {
            lock (s_lock)
            {
                s_verbosity = verbosity;
                s_logFilePath = null;

                if (verbosity == RaldeRioAPIWrap.CcwLogVerbosity.CCW_LOG_DISABLED || string.IsNullOrEmpty(folderPath))
                {
                    return;
                }

                USBDevice.EnsureDirectory(folderPath, 0, '\0');
                s_logFilePath = Path.Combine(folderPath, "RaldeRioAPIWrap_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log");
            }
        }

        /// <summary>
        /// Appends a line when its level is within the verbosity; a line that can't be written is dropped.
        /// </summary>
        internal static void Write(string source, RaldeRioAPIWrap.CcwLogVerbosity level, string message)
        {
            lock (s_lock)
            {
                if (s_logFilePath == null || level > s_verbosity)
                {
                    return;
                }

                try
                {
                    File.AppendAllText(s_logFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}",
                        DateTime.Now, level, source, message, Environment.NewLine));
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Gets the name of the calling member.
        /// </summary>
        internal static string GetLogger([CallerMemberName] string member = null)
        {
            return member;
        }

        /// <summary>
        /// Gets the name of the calling member.
        /// </summary>
        internal static string GetSource([CallerMemberName] string member = null)
        {
            return member;
        }
    }

    /// <summary>
    /// The logger, as the library loader names it.
    /// </summary>
    internal sealed class ErrorLogger : Logger
    {
    }

    /// <summary>
    /// The logger, as the device class names it.
    /// </summary>
    internal sealed class TraceLog : Logger
    {
        internal const RaldeRioAPIWrap.CcwLogVerbosity FuncTrace = Functions;
        internal const RaldeRioAPIWrap.CcwLogVerbosity ValueTrace = Debug;
    }
}

namespace Custom.RaldeRioAPI
{
    public partial class RaldeRioAPIWrap
    {
        /// <summary>
        /// Keeps the log settings that InitLibrary hands to the hardware library and starts the wrapper's logger.
        /// </summary>
        /// <param name="logVerbosity">log verbosity level</param>
        /// <param name="strLogFolderPath">folder of the log files</param>
        private void Init_Logger(CcwLogVerbosity logVerbosity, string strLogFolderPath)
        {
            m_ccwLogVerbosity = logVerbosity;
            m_dwCCWLogVerbosity = (uint)logVerbosity;
            m_strLogFolderPath = strLogFolderPath;

            Logger.Start(logVerbosity, strLogFolderPath);
        }
    }
}
