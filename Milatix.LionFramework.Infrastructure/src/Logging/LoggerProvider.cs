using System;

namespace Milatix.LionFramework.Infrastructure.Logging
{
    /// <summary>
    /// Gives the logger of a class; usable in static field initialisers, before and without any bootstrapper.
    /// </summary>
    public static class LoggerProvider
    {
        private static readonly ILoggerFactory factory = new Log4NetLoggerFactory();

        public static ILogger LoggerFor(Type type)
        {
            return factory.LoggerFor(type);
        }
    }
}
