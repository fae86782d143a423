using EPiServer;
using EPiServer.Core;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    /// <summary>
    /// Represents a resolver for assistant instructions from a property in the content.
    /// </summary>
    /// <remarks>
    /// This class implements the <see cref="IAssistantInstructionsResolver"/> interface.
    /// </remarks>
    public class PropertyAssistantInstructionsResolver(IContentLoader contentLoader, IConfiguration configuration) : IAssistantInstructionsResolver
    {
        private readonly IContentLoader contentLoader = contentLoader;
        private readonly IConfiguration configuration = configuration;

        /// <summary>
        /// Gets the assistant instructions from a property in the content.
        /// </summary>
        /// <returns>The assistant instructions.</returns>
        public string? GetInstructions()
        {
            ContentReference pageRef = ContentReference.StartPage;

            if (contentLoader.TryGet(pageRef, out PageData pageData) && pageData.Property.TryGetPropertyValue("AssistantInstructions", out string instructions))
            {
                return instructions;
            }

            return configuration["Talrinix:AIAssistant:AssistantInstructions"];
        }
    }
}
