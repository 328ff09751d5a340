using System;

namespace TabelasVerticais.API
{
    /// <summary>
    /// Level of a log line handed to an ILogger.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Error
    }

    /// <summary>
    /// A destination for the lines written through Logger; Assert receives the failed assertions.
    /// </summary>
    public interface ILogger : IDisposable
    {
        void Log(LogLevel level, string message);
        void Assert(string message);
    }
}
