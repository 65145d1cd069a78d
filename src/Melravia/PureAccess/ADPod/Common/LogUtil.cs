/*
 * Sends each message to two log4net loggers, FileLogger first and then ConsoleLogger, at debug,
 * info or error level, with an optional exception.
 */
using System;

namespace Melravia.PureAccess.ADPod.Common
{
    public static class LogUtil
    {
        /// <summary>
        /// Both loggers are looked up by name once, when the class is first used.
        /// </summary>
        private static readonly log4net.ILog FileLogger = log4net.LogManager.GetLogger("FileLogger");
        private static readonly log4net.ILog ConsoleLogger = log4net.LogManager.GetLogger("ConsoleLogger");

        public static event EventHandler AppExceptionThrown;

        public static void Debug(string message)
        {
            FileLogger.Debug(message);
            ConsoleLogger.Debug(message);
        }

        public static void Debug(string message, Exception exception)
        {
            FileLogger.Debug(message, exception);
            ConsoleLogger.Debug(message, exception);
        }

        public static void Info(string message)
        {
            FileLogger.Info(message);
            ConsoleLogger.Info(message);
        }

        public static void Info(string message, Exception exception)
        {
            FileLogger.Info(message, exception);
            ConsoleLogger.Info(message, exception);
        }

        public static void Error(string message)
        {
            // Exceptions from either logger are swallowed here; if the file logger throws, the
            // console logger is not reached.
            try
            {
                FileLogger.Error(message);
                ConsoleLogger.Error(message);
            }
            catch (Exception)
            {
                // ignored; a logging error is not something we want to figure out during a logging error
            }
        }

        /// <summary>
        /// Unlike the single-argument Error, this overload lets exceptions from the loggers reach
        /// the caller.
        /// </summary>
        public static void Error(string message, Exception exception)
        {
            FileLogger.Error(message, exception);
            ConsoleLogger.Error(message, exception);
        }
    }
}
