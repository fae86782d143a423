/*
 * Declares the instruction store contract and the category name constants. A store returns
 * instruction text for a key, lists the keys it offers and exposes an integer Priority.
 */
using System.Collections.Generic;
using Talrinix.Optimizely.AIAssistant.Models;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    public interface IAIInstructionStore
    {
        string GetInstruction(InstructionKey key);

        IEnumerable<InstructionKey> GetAvailableInstructions();

        int Priority { get; }
    }
}

namespace Talrinix.Optimizely.AIAssistant.Models
{
    /// <summary>
    /// Each category constant is a string identical to its member name.
    /// </summary>
    public static class InstructionCategories
    {
        public const string Chat = "Chat";
        public const string General = "General";
        public const string Translation = "Translation";
        public const string ContentType = "ContentType";
        public const string Field = "Field";
        public const string SeoManager = "SeoManager";
    }
}
