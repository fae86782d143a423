/*
 * Contract that creates an IAiLogger for a given Type.
 */
using System;

namespace Talrinix.Optimizely.AIAssistant.Logging;

public interface IAiLoggerFactory
{
    IAiLogger Create(Type type);
}
