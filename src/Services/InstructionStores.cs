/*
 * Instruction stores without a database: embedded resources of an assembly, a fallback store over
 * the configuration, and one combined store that asks them by priority and can cache the answers.
 */
using System.Reflection;
using Talrinix.Optimizely.AIAssistant.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    /// <summary>
    /// Read by CompositeAiInstructionStore when it is built; embedded stores can only be added
    /// through AddEmbeddedStore, since the list is internal.
    /// </summary>
    public class AIInstructionStoreOptions
    {
        internal List<EmbeddedResourceAiInstructionStore> EmbeddedStores { get; } = new();
        public bool EnableCaching { get; set; }
        /// <summary>
        /// Applies only when EnableCaching is true.
        /// </summary>
        public TimeSpan CacheDuration { get; set; } = TimeSpan.FromMinutes(10);
        /// <summary>
        /// When true, the instruction default from configuration is added as the last store asked.
        /// </summary>
        public bool IncludeFallbackStore { get; set; }

        public AIInstructionStoreOptions AddEmbeddedStore(Assembly assembly, string? resourceRootNamespace = null, string folderName = "Instructions", int priority = 20)
        {
            // Returns the same options so calls can be chained; the default priority of 20 ranks
            // above the fallback store's int.MinValue.
            EmbeddedStores.Add(new EmbeddedResourceAiInstructionStore(assembly, resourceRootNamespace, folderName, priority));
            return this;
        }
    }

    /// <summary>
    /// Reads instructions embedded as "{namespace}.{folder}.{Category}.{Name}.md" (or .txt).
    /// </summary>
    public class EmbeddedResourceAiInstructionStore(Assembly assembly, string? resourceRootNamespace, string folderName, int priority) : IAIInstructionStore
    {
        /// <summary>
        /// The root namespace defaults to the assembly name; for example assembly MyAssembly with
        /// folder Instructions gives the prefix MyAssembly.Instructions.
        /// </summary>
        private readonly string prefix = $"{resourceRootNamespace ?? assembly.GetName().Name}.{folderName}.";

        public int Priority => priority;

        /// <summary>
        /// Resources outside the prefix, or whose remaining name has other than two dot-separated
        /// parts, are dropped.
        /// </summary>
        public IEnumerable<InstructionKey> GetAvailableInstructions() =>
            assembly.GetManifestResourceNames().Select(ToKey).Where(k => k != null)!;

        public string GetInstruction(InstructionKey key)
        {
            // Rescans the manifest resource names on each call and compares keys by value, since
            // InstructionKey is a record.
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => ToKey(n) == key);
            if (name == null)
            {
                // Null lets CompositeAiInstructionStore move on to the next store.
                return null;
            }
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name)!);
            return reader.ReadToEnd();
        }

        private InstructionKey? ToKey(string resourceName)
        {
            if (!resourceName.StartsWith(prefix, StringComparison.Ordinal))
            {
                return null;
            }
            // Strips the final extension, whatever it is: General.Default.md gives the key
            // (General, Default), General.Sub.Default.md gives three parts, and General.Default
            // without an extension leaves only General; both of the last two are skipped.
            var parts = Path.GetFileNameWithoutExtension(resourceName[prefix.Length..]).Split('.');
            return parts.Length == 2 ? new InstructionKey(parts[0], parts[1]) : null;
        }
    }

    /// <summary>
    /// Lowest-priority store: the default instructions from the Talrinix:AIAssistant settings.
    /// </summary>
    public class FallbackAiInstructionStore(IConfiguration configuration) : IAIInstructionStore
    {
        /// <summary>
        /// int.MinValue puts this store after every other store in the composite's order.
        /// </summary>
        public int Priority => int.MinValue;

        public IEnumerable<InstructionKey> GetAvailableInstructions() => new[] { InstructionKey.Default };

        /// <summary>
        /// Only the default key is answered; a missing setting gives null.
        /// </summary>
        public string GetInstruction(InstructionKey key) =>
            key == InstructionKey.Default ? configuration["Talrinix:AIAssistant:AssistantInstructions"] : null;
    }

    /// <summary>
    /// Asks every store, highest priority first, and returns the first text found.
    /// </summary>
    public class CompositeAiInstructionStore : IAIInstructionStore
    {
        private readonly IReadOnlyList<IAIInstructionStore> stores;
        private readonly AIInstructionStoreOptions options;
        private readonly IMemoryCache cache;

        public CompositeAiInstructionStore(IOptions<AIInstructionStoreOptions> options, IConfiguration configuration, IMemoryCache cache)
        {
            this.options = options.Value;
            this.cache = cache;
            // Only the embedded stores from the options and the optional fallback are asked; other
            // IAIInstructionStore registrations are not collected here.
            var all = new List<IAIInstructionStore>(this.options.EmbeddedStores);
            if (this.options.IncludeFallbackStore)
            {
                all.Add(new FallbackAiInstructionStore(configuration));
            }
            // Highest priority first; OrderByDescending is stable, so stores with equal priority
            // keep the order in which they were added.
            stores = all.OrderByDescending(s => s.Priority).ToList();
        }

        /// <summary>
        /// An empty composite reports priority 0.
        /// </summary>
        public int Priority => stores.Count == 0 ? 0 : stores.Max(s => s.Priority);

        /// <summary>
        /// Distinct removes keys offered by more than one store, using the record's value equality.
        /// </summary>
        public IEnumerable<InstructionKey> GetAvailableInstructions() => stores.SelectMany(s => s.GetAvailableInstructions()).Distinct();

        public string GetInstruction(InstructionKey key)
        {
            if (!options.EnableCaching)
            {
                return Find(key);
            }
            // The cache key uses InstructionKey.ToString, for example
            // Talrinix.Instruction.General.Default; a miss is cached as null until the entry
            // expires.
            return cache.GetOrCreate("Talrinix.Instruction." + key, entry =>
            {
                entry.AbsoluteExpirationRelativeToNow = options.CacheDuration;
                return Find(key);
            });
        }

        /// <summary>
        /// Empty texts count as not found, so a store with an empty resource does not hide a lower
        /// one.
        /// </summary>
        private string Find(InstructionKey key) =>
            stores.Select(s => s.GetInstruction(key)).FirstOrDefault(text => !string.IsNullOrEmpty(text));
    }

    /// <summary>
    /// Gives the default instructions of the instruction stores to the suggestion requests.
    /// </summary>
    public class InstructionStoreBasedResolver(IAIInstructionStore store) : IAssistantInstructionsResolver
    {
        /// <summary>
        /// Null when no store holds the default instruction.
        /// </summary>
        public string GetInstructions() => store.GetInstruction(InstructionKey.Default);
    }

    public static class AIInstructionStoreServiceCollectionExtensions
    {
        public static IServiceCollection AddAIInstructionStores(this IServiceCollection services, Action<AIInstructionStoreOptions>? configure = null)
        {
            if (configure != null)
            {
                // Without a delegate, this method adds no options configuration of its own.
                services.Configure(configure);
            }
            services.AddMemoryCache();
            // Registers the composite only when no IAIInstructionStore is registered yet, so an
            // earlier registration wins and repeated calls add nothing more.
            if (!services.Any(s => s.ServiceType == typeof(IAIInstructionStore)))
            {
                // As a singleton, its store list is built once from the options when it is first
                // resolved.
                services.AddSingleton<IAIInstructionStore, CompositeAiInstructionStore>();
            }
            return services;
        }
    }
}
