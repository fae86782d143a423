/*
 * Signals that a page changed after its revision token was read.
 */
using System;

namespace Talrinix.Optimizely.AIAssistant.Services;

public sealed class SeoRevisionConflictException : Exception
{
    public SeoRevisionConflictException(string message) : base(message) { }
}
