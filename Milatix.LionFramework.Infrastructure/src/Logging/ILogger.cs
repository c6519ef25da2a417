/*
 * Logging contract with error and info levels; InfoFormat takes a composite format string and its
 * arguments.
 */
using System;

namespace Milatix.LionFramework.Infrastructure.Logging
{
    public interface ILogger
    {
        void Error(string message);

        void Error(string message, Exception exception);

        void Info(string message);

        void InfoFormat(string format, params object[] args);
    }
}
