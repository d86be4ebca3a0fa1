using MauiLibrary;
using MauiLibrary.Logs;
using NLog;
using NLog.Config;
using NLog.Layouts;
using Layout = NLog.Layouts.Layout;
using NLog.Targets;

namespace BelleVan.Logs
{
    /// <summary>
    /// The app's log, written through NLog to logs/tklstlogs.csv beside the app's files folder
    /// (/data/data/&lt;package&gt;/logs on Android); a file over 1 MB moves to logs/archives, which
    /// keeps the last 10. These are the files PlatformPrinera.GetLogsFile lists.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        internal const string LOG_FILE = "tklstlogs.csv";
        internal const string ARCHIVES_DIR = "archives";

        private readonly Logger _logger;

        public LoggingService(string name)
        {
            var fileTarget = new FileTarget("logfile")
            {
                // Evaluated on each write: the files folder is known only once the platform is up,
                // and until then the file name is empty and NLog drops the entry.
                FileName = Layout.FromMethod(_ => LogsPath(LOG_FILE)),
                ArchiveFileName = Layout.FromMethod(_ => LogsPath(Path.Combine(ARCHIVES_DIR, LOG_FILE))),
                ArchiveAboveSize = 1024 * 1024,
                MaxArchiveFiles = 10,
                Layout = new CsvLayout
                {
                    Delimiter = CsvColumnDelimiterMode.Semicolon,
                    WithHeader = false,
                    Columns =
                    {
                        new CsvColumn("time", "${longdate}"),
                        new CsvColumn("level", "${level:uppercase=true}"),
                        new CsvColumn("logger", "${logger}"),
                        new CsvColumn("message", "${message}"),
                        new CsvColumn("exception", "${exception:format=tostring}"),
                    },
                },
            };
            var config = new LoggingConfiguration();
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, fileTarget);
            LogManager.Configuration = config;
            _logger = LogManager.GetLogger(name);
        }

        /// <summary>
        /// A path in the folder "logs" next to the app's files folder; empty while there is none.
        /// </summary>
        internal static string LogsPath(string relativePath)
        {
            string files = CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
            if (string.IsNullOrEmpty(files)) { return string.Empty; }
            return Path.Combine(Path.GetDirectoryName(files.TrimEnd(Path.DirectorySeparatorChar)) ?? files, "logs", relativePath);
        }

        public void Info(string message) => _logger.Info(message);
        public void Info(string format, params object[] args) => _logger.Info(format, args);
        public void Error(string message) => _logger.Error(message);
        public void Error(string format, params object[] args) => _logger.Error(format, args);
        public void Error(Exception e, string message) => _logger.Error(e, message);
        public void Error(Exception e, string format, params object[] args) => _logger.Error(e, format, args);
        public void Fatal(string message) => _logger.Fatal(message);
        public void Fatal(string format, params object[] args) => _logger.Fatal(format, args);
        public void Fatal(Exception e, string message) => _logger.Fatal(e, message);
        public void Fatal(Exception e, string format, params object[] args) => _logger.Fatal(e, format, args);
        public void Debug(string message) => _logger.Debug(message);
        public void Debug(string format, params object[] args) => _logger.Debug(format, args);
        public void Trace(string message) => _logger.Trace(message);
        public void Trace(string format, params object[] args) => _logger.Trace(format, args);
        public void Warn(string message) => _logger.Warn(message);
        public void Warn(string format, params object[] args) => _logger.Warn(format, args);
    }
}
