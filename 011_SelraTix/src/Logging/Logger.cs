/*
 * Wraps log4net for the applications. Either Configure overload sets up the repository of this
 * assembly, from XML bytes or with a single file appender. The static Info and Error methods then
 * write through one logger named after this class. GetLogger hands out further named loggers from
 * the same repository, so they follow whichever configuration was loaded.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace SelraTix.Logging
{
    /// <summary>
    /// The applications' log, over log4net. Info and Error write to the default logger; named
    /// loggers come from GetLogger.
    /// </summary>
    public static class Logger
    {
        private static readonly ILog DefaultLogger = LogManager.GetLogger(typeof(Logger));

        /// <summary>
        /// Configures log4net from its XML configuration.
        /// </summary>
        public static void Configure(byte[] log4netConfig)
        {
            using (var stream = new MemoryStream(log4netConfig))
            {
                XmlConfigurator.Configure(LogManager.GetRepository(typeof(Logger).Assembly), stream);
            }
        }

        /// <summary>
        /// Logs everything from Info up to %LocalAppData%\SelraTix\Logs\{appId}.log.
        /// </summary>
        public static void Configure(string appId, Version version)
        {
            var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            // log4net layouts and appenders take effect only after ActivateOptions, which must run
            // once their properties are set.
            layout.ActivateOptions();
            var appender = new FileAppender
            {
                File = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelraTix", "Logs", appId + ".log"),
                AppendToFile = true,
                Layout = layout
            };
            appender.ActivateOptions();
            // Adds the appender to the root logger of this assembly's repository; the first
            // message records the app id and version.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Logger).Assembly), appender);
            Info($"{appId} {version} started");
        }

        public static ILog GetLogger(string name)
        {
            return LogManager.GetLogger(typeof(Logger).Assembly, name);
        }

        public static void Info(string message)
        {
            DefaultLogger.Info(message);
        }

        public static void Error(string message)
        {
            DefaultLogger.Error(message);
        }

        public static void Error(string message, Exception exception)
        {
            DefaultLogger.Error(message, exception);
        }
    }
}
