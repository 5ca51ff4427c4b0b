using System;
using System.Diagnostics;
using NLog;
using NLog.Config;
using NLog.Targets;
using TelsaDex.Util;

namespace TelsaDex.AOP.Logging
{
    /// <summary>
    /// The program's logger: NLog, writing TelsaDex.log beside the program.
    /// </summary>
    public class TelsaDexLogger
    {
        /// <summary>
        /// One factory for the whole program, built in code rather than from a config file when the
        /// class is first used.
        /// </summary>
        private static readonly LogFactory factory = CreateFactory();
        private readonly Logger logger;

        private TelsaDexLogger(Logger logger)
        {
            this.logger = logger;
        }

        private static LogFactory CreateFactory()
        {
            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = PathHelper.GetAppPath("TelsaDex.log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=source,data,tostring}"
            };
            // Only Info through Fatal reach the file; Debug and Trace are dropped.
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);
            return new LogFactory(config);
        }

        /// <summary>
        /// A logger named after the class of the calling method.
        /// </summary>
        public static TelsaDexLogger GetCurrentClassLogger()
        {
            // Frame 1 is the method that called this one; without a declaring type the logger is
            // named "TelsaDex".
            Type caller = new StackFrame(1, false).GetMethod()?.DeclaringType;
            return new TelsaDexLogger(factory.GetLogger(caller?.FullName ?? "TelsaDex"));
        }

        public void Error(Exception exception, string message, params object[] args)
        {
            logger.Error(exception, message, args);
        }

        public void Warn(Exception exception, string message)
        {
            logger.Warn(exception, message);
        }
    }
}
