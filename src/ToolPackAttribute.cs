/*
 * ToolScope is a Flags enum, so All equals Fields plus Chat, which is 3. IToolPack exposes an id,
 * instructions and a scope.
 */
using System;

namespace Talrinix.Optimizely.AIAssistant
{
    [Flags]
    public enum ToolScope
    {
        Fields = 1,
        Chat = 2,
        All = Fields | Chat
    }

    public interface IToolPack
    {
        string Id { get; }
        string Instructions { get; }
        ToolScope Scope { get; }
    }
}
