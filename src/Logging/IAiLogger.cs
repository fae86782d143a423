/*
 * Logging contract with one method per level. Info and Information are separate members, and
 * Warning and Error also have overloads that take an exception.
 */
using System;

namespace Talrinix.Optimizely.AIAssistant.Logging;

public interface IAiLogger
{
    void Trace(string message);
    void Debug(string message);
    void Info(string message);
    void Information(string message);
    void Warning(string message);
    void Warning(Exception ex, string message);
    void Error(string message);
    void Error(Exception ex, string message);
}
