/*
 * Adapts log4net to the ILogger contract: each LoggerFor call wraps a new log4net logger in a
 * private adapter, and the adapter passes every call unchanged to the matching ILog method.
 */
using System;
using log4net;

namespace Milatix.LionFramework.Infrastructure.Logging
{
    /// <summary>
    /// Hands out loggers that write through log4net (configured by the application; unconfigured, nothing is written).
    /// </summary>
    public class Log4NetLoggerFactory : ILoggerFactory
    {
        private class Log4NetLogger : ILogger
        {
            private readonly ILog log;

            public Log4NetLogger(ILog log)
            {
                this.log = log;
            }

            public void Error(string message)
            {
                log.Error(message);
            }

            public void Error(string message, Exception exception)
            {
                log.Error(message, exception);
            }

            public void Info(string message)
            {
                log.Info(message);
            }

            public void InfoFormat(string format, params object[] args)
            {
                log.InfoFormat(format, args);
            }
        }

        public ILogger LoggerFor(string keyName)
        {
            // The named logger is looked up in the log4net repository linked to this assembly, not
            // the caller's assembly.
            return new Log4NetLogger(LogManager.GetLogger(typeof(Log4NetLoggerFactory).Assembly, keyName));
        }

        public ILogger LoggerFor(Type type)
        {
            // The logger is named after the type's full name, which is how log4net handles
            // type-based lookups.
            return new Log4NetLogger(LogManager.GetLogger(type));
        }
    }
}
