/*
 * Declares a factory that returns loggers chosen by key or type.
 */
using System;

namespace Milatix.LionFramework.Infrastructure.Logging
{
    public interface ILoggerFactory
    {
        ILogger LoggerFor(string keyName);

        ILogger LoggerFor(Type type);
    }
}
