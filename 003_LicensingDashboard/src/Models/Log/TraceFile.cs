/*
 * Keeps the dashboard's daily trace file and raises each logged message through LogToFileMessage.
 * The constructor subscribes to the event aggregator, deletes old files from the log folder, then
 * opens or appends today's file and writes a header. Direct calls such as Info, Err and Excp, and
 * aggregator-delivered LogMessage objects, all go through logInfo or logError. These lock on the
 * writer and write one line each. If the file could not be opened, messages are still raised
 * through the event but not written.
 */
using Caliburn.Micro;
using LicensingDashboard.ViewModels.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

namespace LicensingDashboard.Models.Log
{
    public class TraceFile : IHandle<LogMessage>
    {
        public event Action<LogMessage> LogToFileMessage;

        /// <summary>
        /// Files older than this many days, by creation time, are deleted at startup.
        /// </summary>
        const int _logFileRetainDays = 10;
        StreamWriter _sw;


        public TraceFile(IEventAggregator evtAgg, DirectoryInfo logDi)
        {
            evtAgg.Subscribe(this);
            purgeLogs(logDi, _logFileRetainDays);
            openLog(logDi);
        }

        public void Info(string msg)
        {
            logInfo(new LogMessage(msg));
        }

        /// <summary>
        /// For special messages e.g. before Assembly versioning known
        /// Message written without a timestamp
        /// </summary>
        /// <param name="msg"></param>
        public void TimelessInfo(string msg)
        {
            logInfo(new LogMessage(msg), true);
        }
        public void TimelessErr(string msg)
        {
            logError(new LogMessage(eLogMessageType.Error, msg), true);
        }

        public void Err(string msg)
        {
            logError(new LogMessage(eLogMessageType.Error, msg));
        }

        /// <summary>
        /// Without ex, only msg is logged. For EndpointNotFoundException, only its message is
        /// appended. Otherwise the message and stack trace are appended, then every inner exception
        /// in the chain, each on lines prefixed "Inner Excp:".
        /// </summary>
        public void Excp(Exception ex, string msg = null)
        {
            var m = msg ?? string.Empty;

            if (ex != null)
            {
                if (m.Length > 0) m += Environment.NewLine;
                if (ex is EndpointNotFoundException)
                {
                    m += ex.Message;    // not much point in full stack if SLS Service is not running
                }
                else
                {
                    m += ($"{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                    for (var innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
                    {
                        m += ($"{Environment.NewLine}Inner Excp: {innerEx.Message}{Environment.NewLine}{innerEx.StackTrace}");
                    }
                }
            }
            logError(new LogMessage(eLogMessageType.Error, m));
        }


        #region IHandle<LogMessage>
        /// <summary>
        /// Only Normal and Error messages are handled. Clear messages, and any other type, are
        /// neither written nor raised through LogToFileMessage.
        /// </summary>
        public void Handle(LogMessage msg)
        {
            switch (msg.MessageType)
            {
                case eLogMessageType.Normal:
                    logInfo(msg);
                    break;
                case eLogMessageType.Error:
                    logError(msg);
                    break;
            }
        }
        #endregion // IHandle<LogMessage>


        void logInfo(LogMessage msg, bool raw = false)
        {
            if (_sw != null)
            {
                // The lock serializes writes between aggregator deliveries and direct calls
                // sharing this one writer.
                lock (_sw)
                {
                    writeLine(false, msg.MessageStr, raw);
                }
            }
            LogToFileMessage?.Invoke(msg);
        }
        void logError(LogMessage msg, bool raw = false)
        {
            if (_sw != null)
            {
                lock (_sw)
                {
                    writeLine(true, msg.MessageStr, raw);
                }
            }
            LogToFileMessage?.Invoke(msg);
        }

        void openLog(DirectoryInfo logDirInfo)
        {
            // One file per calendar day, e.g. "2024_03_07 DALDEVAN LicDash.Log"; the zero-padded
            // year_month_day form keeps files sorted by date.
            var path = Path.Combine(logDirInfo.FullName, $"{todaysDateStr()} DALDEVAN LicDash.Log");
            try
            {
                // true opens in append mode, so several runs on the same day share one file.
                _sw = new StreamWriter(path, true);
                var currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                writeLine(false, $"-- DALDEVAN Licensing Dashboard - version {currentVersion} build {Utility.GetAssyBuildDTstr()}");
                writeLine(false, $"   - started for {Environment.UserName} on {Environment.MachineName} IsAdmin={App.IsAdmin}");
                writeLine(false, "   - starting in " + Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

                var ii = InfraStructureInfo.Acquire();
                writeLine(false, $"   - OS: {ii.OS_FullName}  version: {ii.OS_Version} releaseID: {ii.Win10_ReleaseID}  Memory: {ii.MemoryGb} Gb");
                writeLine(false, $"   - .NET Framework Release ID: {ii.DotNetReleaseID}");
                writeLine(false, $"   - DALDEVAN Licensing version: {ii.LicensingVersion}");
            }
            catch (Exception)
            {
                // Any failure, including in the header lines, leaves file logging disabled rather
                // than stopping startup; a writer already opened is closed.
                _sw?.Dispose();
                _sw = null;
                return;
            }
        }

        void purgeLogs(DirectoryInfo logDirInfo, int retainDays)
        {
            // Every file in the folder is considered, not only log files. A missing folder makes
            // GetFiles throw out of the constructor.
            var filesToDelete = logDirInfo.GetFiles()
                .Where(x => x.CreationTime < DateTime.Now.AddDays(-retainDays));

            foreach (var fi in filesToDelete) File.Delete(fi.FullName);
        }

        string todaysDateStr()
        {
            return $"{DateTime.Today.Year:D4}_{DateTime.Today.Month:D2}_{DateTime.Today.Day:D2}";
        }


        void writeLine(bool isError, string msg, bool raw = false)
        {
            try
            {
                var s = isError ? "E" : "I";

                if (raw)
                {
                    if (isError)
                        _sw.WriteLine($" %{s} {msg}");
                    else _sw.WriteLine(msg ?? "");
                }
                else
                    _sw.WriteLine($"{DateTime.Now:dd-MMM-yy HH:mm:ss} %{s} {msg}");
                _sw.Flush();
            }
            catch (Exception)
            {
            }
        }
    }

}
