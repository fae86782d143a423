/*
 * Adapts the host's EPiServer logging to IAiLogger. Create fetches a LogManager logger for the
 * given type and wraps it in a private adapter that forwards each call.
 */
using EPiServer.Logging;

namespace Talrinix.Optimizely.AIAssistant.Logging;

/// <summary>
/// Creates loggers that write through the host's LogManager.
/// </summary>
public class OptimizelyAiLoggerFactory : IAiLoggerFactory
{
    public IAiLogger Create(Type type) => new OptimizelyAiLogger(LogManager.GetLogger(type));

    private sealed class OptimizelyAiLogger(ILogger logger) : IAiLogger
    {
        public void Trace(string message) => logger.Trace(message);
        public void Debug(string message) => logger.Debug(message);
        /// <summary>
        /// Info and Information both write at the Information level.
        /// </summary>
        public void Info(string message) => logger.Information(message);
        public void Information(string message) => logger.Information(message);
        public void Warning(string message) => logger.Warning(message);
        /// <summary>
        /// The exception goes after the message, in the argument order that the EPiServer logger's
        /// overloads take.
        /// </summary>
        public void Warning(Exception ex, string message) => logger.Warning(message, ex);
        public void Error(string message) => logger.Error(message);
        public void Error(Exception ex, string message) => logger.Error(message, ex);
    }
}
