/*
 * Finds static methods marked with an MCP tool attribute, records each as a McpToolInfo with its
 * name, description, parameters, scope and pack id, and converts those records to Tool models.
 * GetToolsFromCache, ListToolPacks and LoadToolPack all read one shared cache filled by
 * GetCachedToolInfos. That cache is rescanned from the registry's types when forced, empty,
 * expired or when the registered type list changes, and it holds tools of every scope so that
 * scope filtering happens per call. Attributes are matched by type name prefix rather than by
 * type, and Scan, ScanAllLoaded and ScanRegisteredTypes work without touching the cache.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using Talrinix.Optimizely.AIAssistant.Attributes;
using EPiServer.ServiceLocation;

namespace Talrinix.Optimizely.AIAssistant.Services;

internal static class McpToolScanner
{
    /// <summary>
    /// Guards the cached tool list, the registration snapshot, the timestamp and the expiration, so
    /// a rescan and its bookkeeping happen as one step.
    /// </summary>
    private static readonly object _cacheLock = new();
    /// <summary>
    /// Null means no scan has happened yet or the cache was cleared, and the next read rescans.
    /// </summary>
    private static IReadOnlyList<McpToolInfo>? _cachedToolInfos;
    /// <summary>
    /// Last registry list seen, compared with the current one to notice newly registered or removed
    /// tool types.
    /// </summary>
    private static IReadOnlyList<ToolTypeRegistration> _cachedRegistrations = Array.Empty<ToolTypeRegistration>();
    /// <summary>
    /// Stopwatch tick count of the last scan, checked with Stopwatch.GetElapsedTime against the
    /// expiration.
    /// </summary>
    private static long _cacheTimestamp;
    private static TimeSpan _cacheExpiration = TimeSpan.FromMinutes(30);

    /// <summary>
    /// Gets the cached tools and converts them to Tool models
    /// </summary>
    public static IReadOnlyList<Talrinix.Optimizely.AIAssistant.Models.Tool> GetToolsFromCache(bool verbose = false, bool excludeRequestModelParameters = true, bool forceFresh = false, ToolScope? scope = null, IReadOnlyList<string>? packageIds = null)
    {
        // Tools of every pack come back here, filtered only by scope; pack selection is applied
        // below.
        var cachedTools = GetCachedToolInfos(scope, verbose, forceFresh);

        // Filter by package IDs if specified
        if (packageIds is { Count: > 0 })
        {
            // With a package list, built-in tools stay and pack tools are kept only when their
            // PackageId is listed, ignoring case; for example packageIds ["seo"] keeps a tool
            // whose PackageId is "SEO".
            cachedTools = cachedTools.Where(tool => tool.PackageId == null || packageIds.Contains(tool.PackageId, StringComparer.OrdinalIgnoreCase));
        }
        // When no package filter is specified, return only built-in tools (no PackageId).
        // Third-party pack tools are only available when explicitly requested via packageIds.
        else if (scope != ToolScope.Fields)
        {
            // Without a package list, pack tools are dropped unless the scope equals
            // ToolScope.Fields; any other value, including null, gets built-in tools only.
            cachedTools = cachedTools.Where(tool => tool.PackageId == null);
        }

        // Materialized with ToList so the caller gets a fixed list, not a query that reruns the
        // conversion on each enumeration.
        return McpToolModelConverter.ConvertToolsToModels(cachedTools, excludeRequestModelParameters).ToList();
    }

    /// <summary>
    /// Returns the cached tools, rescanning first if needed, optionally narrowed to tools whose
    /// scope flags overlap the requested scope; verbose only has an effect when a rescan happens.
    /// </summary>
    private static IEnumerable<McpToolInfo> GetCachedToolInfos(ToolScope? scope, bool verbose = false, bool forceFresh = false)
    {
        lock (_cacheLock)
        {
            var currentRegistrations = McpToolRegistry.GetRegisteredToolTypes();
            // Rescans when forced, never scanned or cleared, older than the expiration, or when
            // the registry returns a different list; the reference check is the fast path, and
            // SequenceEqual avoids a rescan when a new list holds the same registrations in the
            // same order. With an expiration of zero every call rescans, since elapsed time is
            // never below zero.
            if (forceFresh || _cachedToolInfos == null || Stopwatch.GetElapsedTime(_cacheTimestamp) >= _cacheExpiration ||
                !ReferenceEquals(_cachedRegistrations, currentRegistrations) && !_cachedRegistrations.SequenceEqual(currentRegistrations))
            {
                var types = currentRegistrations.Select(registration => registration.Type).ToArray();
                _cachedToolInfos = ScanRegisteredTypes(verbose, types);
                _cacheTimestamp = Stopwatch.GetTimestamp();
            }

            // Stored even when no rescan happened, so a new but equal list becomes the reference
            // and the next call can pass on the cheap ReferenceEquals check.
            _cachedRegistrations = currentRegistrations;

            if (!scope.HasValue)
            {
                return _cachedToolInfos!;
            }

            var requestedScope = scope.Value;
            // A tool matches when it shares at least one flag with the request, so a request
            // combining two scopes returns tools of either.
            return _cachedToolInfos!.Where(tool => (tool.Scope & requestedScope) != 0);
        }
    }

    /// <summary>
    /// Clears the tools cache, forcing a fresh scan on the next request
    /// </summary>
    public static void ClearToolsCache()
    {
        lock (_cacheLock)
        {
            // Dropping the list forces the next read to rescan; the registration snapshot is reset
            // so it is taken again from the registry.
            _cachedToolInfos = null;
            _cachedRegistrations = Array.Empty<ToolTypeRegistration>();
        }
    }

    /// <summary>
    /// Sets the cache expiration time for tools. Default is 30 minutes.
    /// </summary>
    /// <param name="expirationTime">The time after which the cache should expire</param>
    public static void SetCacheExpiration(TimeSpan expirationTime)
    {
        // Zero is accepted and makes every read rescan; negative values throw before the lock is
        // taken.
        if (expirationTime < TimeSpan.Zero)
            throw new ArgumentException("Cache expiration time cannot be negative", nameof(expirationTime));

        lock (_cacheLock)
        {
            _cacheExpiration = expirationTime;
        }
    }

    /// <summary>
    /// Matches by attribute type name, ignoring case, so any attribute class whose name starts with
    /// McpServerToolType counts no matter which assembly defines it.
    /// </summary>
    private static bool HasMcpServerToolTypeAttribute(Type type)
    {
        var attributes = type.GetCustomAttributes(false);

        return attributes.Cast<Attribute>().Any(attr => attr.GetType().Name.StartsWith("McpServerToolType", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Same name-prefix match for methods; only the prefix McpServerTool is required.
    /// </summary>
    private static bool HasMcpServerToolAttribute(MethodInfo method)
    {
        var attributes = method.GetCustomAttributes(false);

        return attributes.Cast<Attribute>().Any(attr => attr.GetType().Name.StartsWith("McpServerTool", StringComparison.OrdinalIgnoreCase));
    }

    private static Attribute? GetMcpServerToolAttribute(MethodInfo method)
    {
        var attributes = method.GetCustomAttributes(false);

        // Find the McpServerToolAttribute (not the DescriptionAttribute)
        return attributes.Cast<Attribute>().FirstOrDefault(attr => attr.GetType().Name.StartsWith("McpServerTool", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Gets the tool scope from the ToolScopeAttribute if present, otherwise returns All
    /// </summary>
    private static ToolScope GetToolScope(MethodInfo method)
    {
        // Only an attribute declared directly on the method is read.
        var toolScopeAttribute = method.GetCustomAttribute<ToolScopeAttribute>(false);

        // Methods without ToolScopeAttribute count as ToolScope.All.
        return toolScopeAttribute?.Scope ?? ToolScope.All;
    }

    /// <summary>
    /// Gets the package ID from the ToolScopeAttribute if present, otherwise returns null
    /// </summary>
    private static string? GetToolPackageId(MethodInfo method)
    {
        var toolScopeAttribute = method.GetCustomAttribute<ToolScopeAttribute>(false);

        // Null marks a built-in tool; a non-null value places the tool in that optional pack.
        return toolScopeAttribute?.PackageId;
    }

    /// <summary>
    /// Reads a Name property by reflection and returns null when the property is missing,
    /// unreadable or not a string, or when its getter throws; callers then use the method name.
    /// </summary>
    private static string? GetToolNameFromAttribute(Attribute attribute)
    {
        // Prefer reflection to avoid hard dependency on the attribute type format/shape.
        // Attempt to read a 'Name' property if it exists
        try
        {
            var prop = attribute.GetType().GetProperty("Name");

            if (prop is { CanRead: true })
            {
                return prop.GetValue(attribute) as string;
            }
        }
        catch
        {
            /* ignore */
        }

        return null;
    }

    /// <summary>
    /// Scans one assembly for classes carrying the tool-type attribute and returns their tool
    /// methods, with no caching and no scope filter.
    /// </summary>
    public static IReadOnlyList<McpToolInfo> Scan(Assembly assembly, bool verbose = false)
    {
        var results = new List<McpToolInfo>();

        // GetTypes can throw, for example ReflectionTypeLoadException when some types fail to
        // load; ScanAllLoaded catches that per assembly.
        foreach (var type in assembly.GetTypes())
        {
            if (!type.IsClass)
            {
                continue;
            }

            var hasToolType = HasMcpServerToolTypeAttribute(type);

            if (!hasToolType)
            {
                continue;
            }

            // Each method can have its own scope via ToolScopeAttribute, or default to ToolScope.All

            var methodList = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

            // Only public static methods declared on the type itself are listed, so instance and
            // inherited methods are never tools.
            foreach (var method in methodList)
            {
                var hasMethodTool = HasMcpServerToolAttribute(method);

                if (verbose)
                {
                    Console.WriteLine($"[Scan] {type.FullName}.{method.Name} " + $"Return={method.ReturnType.Name}, ToolAttr={hasMethodTool}");
                }

                if (!hasMethodTool)
                {
                    continue;
                }

                var attr = GetMcpServerToolAttribute(method);

                var descAttr = method.GetCustomAttribute<DescriptionAttribute>(false);

                // The non-null assertion holds because GetMcpServerToolAttribute uses the same
                // predicate that just returned true.
                var declaredName = GetToolNameFromAttribute(attr!);

                // A missing or blank declared name falls back to the method name, so a method
                // Search whose attribute sets no Name becomes the tool Search.
                var toolName = string.IsNullOrWhiteSpace(declaredName) ? method.Name : declaredName;

                var description = descAttr?.Description;

                // Default values are recorded only for optional parameters; HasDefaultValue tells
                // a real null default apart from a required parameter.
                var paramList = method.GetParameters()
                                      .Select(p => new McpToolParam(p.Name, p.ParameterType, p.HasDefaultValue, p.HasDefaultValue ? p.DefaultValue : null))
                                      .ToList();

                var isTaskLike = IsTaskLike(method.ReturnType);

                var methodScope = GetToolScope(method);
                var methodPackageId = GetToolPackageId(method);

                results.Add(new McpToolInfo(toolName, description, method, type, paramList, isTaskLike, methodScope, methodPackageId));
            }
        }

        return results;
    }

    /// <summary>
    /// Scans for tools based on registered tool types (recommended approach)
    /// </summary>
    /// <param name="verbose">Enable detailed logging</param>
    /// <param name="types">Optional: specific types to scan (overrides registry)</param>
    /// <returns>Collection of discovered tools</returns>
    public static IReadOnlyList<McpToolInfo> ScanRegisteredTypes(bool verbose = false, IReadOnlyList<Type>? types = null, ToolScope? scope = null)
    {
        var results = new List<McpToolInfo>();
        // A non-null types list, even an empty one, replaces the registry; an empty list yields no
        // tools.
        var typesToScan = types ?? McpToolRegistry.GetRegisteredToolTypes().Select(registration => registration.Type).ToArray();

        if (verbose)
        {
            Console.WriteLine($"[ScanRegisteredTypes] Scanning {typesToScan.Count} registered tool types{(scope.HasValue ? $" with scope {scope.Value}" : "")}");
        }

        foreach (var type in typesToScan)
        {
            // Scan all methods in the type without any type-level filtering
            var methodList = type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);

            foreach (var method in methodList)
            {
                var hasMethodTool = HasMcpServerToolAttribute(method);

                if (verbose)
                {
                    Console.WriteLine($"[ScanRegisteredTypes] {type.FullName}.{method.Name} " + $"Return={method.ReturnType.Name}, ToolAttr={hasMethodTool}");
                }

                if (!hasMethodTool)
                {
                    continue;
                }

                var attr = GetMcpServerToolAttribute(method);

                var descAttr = method.GetCustomAttribute<DescriptionAttribute>(false);

                // Here a null attribute is guarded explicitly and also falls back to the method
                // name.
                var declaredName = attr != null ? GetToolNameFromAttribute(attr) : null;

                var toolName = string.IsNullOrWhiteSpace(declaredName) ? method.Name : declaredName;

                var description = descAttr?.Description;

                var paramList = method.GetParameters()
                                      .Select(p => new McpToolParam(p.Name, p.ParameterType, p.HasDefaultValue, p.HasDefaultValue ? p.DefaultValue : null))
                                      .ToList();

                var isTaskLike = IsTaskLike(method.ReturnType);

                // The filter below drops a method whose scope shares no flag with the requested
                // scope; GetCachedToolInfos passes no scope, so the cache keeps tools of all
                // scopes.
                var methodScope = GetToolScope(method);
                var methodPackageId = GetToolPackageId(method);

                // Apply scope filter if specified
                if (scope.HasValue && (methodScope & scope.Value) == 0)
                {
                    if (verbose)
                    {
                        Console.WriteLine($"[ScanRegisteredTypes] Skipping {type.FullName}.{method.Name} - method scope {methodScope} doesn't match filter {scope.Value}");
                    }
                    continue;
                }

                results.Add(new McpToolInfo(toolName, description, method, type, paramList, isTaskLike, methodScope, methodPackageId));
            }
        }

        return results;
    }

    /// <summary>
    /// Scans every assembly loaded in the current AppDomain, optionally narrowed by filter; an
    /// assembly that throws while scanning is skipped, and the reason is printed only when verbose.
    /// </summary>
    public static IReadOnlyList<McpToolInfo> ScanAllLoaded(Func<Assembly, bool>? filter = null, bool verbose = false)
    {
        var all = new List<McpToolInfo>();

        // Only assemblies already loaded at call time are seen.
        var loaded = AppDomain.CurrentDomain.GetAssemblies();

        foreach (var asm in loaded)
        {
            if (filter != null && !filter(asm))
            {
                continue;
            }

            try
            {
                all.AddRange(Scan(asm, verbose));
            }
            catch (Exception ex)
            {
                if (verbose) Console.WriteLine("[ScanAllLoaded] Skipping " + asm.FullName + ": " + ex.Message);
            }
        }

        return all;
    }

    /// <summary>
    /// Converts already scanned tools; excludeRequestModelParameters is passed through to
    /// McpToolModelConverter.
    /// </summary>
    public static IReadOnlyList<Talrinix.Optimizely.AIAssistant.Models.Tool> ConvertToToolModels(IReadOnlyList<McpToolInfo> tools, bool excludeRequestModelParameters = true)
    {
        var convertedTools = McpToolModelConverter.ConvertToolsToModels(tools, excludeRequestModelParameters);

        return convertedTools.ToList();
    }

    /// <summary>
    /// Convenience method to scan and immediately convert tools to Tool models
    /// </summary>
    /// <param name="assembly">The assembly to scan</param>
    /// <param name="verbose">Enable verbose logging</param>
    /// <param name="excludeRequestModelParameters">Whether to exclude parameters assignable from RequestModel</param>
    /// <returns>Collection of Tool models ready for MCP</returns>
    public static IReadOnlyList<Talrinix.Optimizely.AIAssistant.Models.Tool>
        ScanAndConvertToToolModels(Assembly assembly, bool verbose = false, bool excludeRequestModelParameters = true)
    {
        var tools = Scan(assembly, verbose);

        return ConvertToToolModels(tools, excludeRequestModelParameters);
    }

    /// <summary>
    /// Convenience method to scan all loaded assemblies and convert to Tool models
    /// </summary>
    /// <param name="filter">Optional filter for assemblies</param>
    /// <param name="verbose">Enable verbose logging</param>
    /// <param name="excludeRequestModelParameters">Whether to exclude parameters assignable from RequestModel (runtime parameters)</param>
    /// <returns>Collection of Tool models ready for MCP</returns>
    public static IReadOnlyList<Talrinix.Optimizely.AIAssistant.Models.Tool>
        ScanAllLoadedAndConvertToToolModels(Func<Assembly, bool>? filter = null, bool verbose = false, bool excludeRequestModelParameters = true)
    {
        var tools = ScanAllLoaded(filter, verbose);

        return ConvertToToolModels(tools, excludeRequestModelParameters);
    }

    /// <summary>
    /// Convenience method to scan registered tool types and convert to Tool models (recommended approach)
    /// </summary>
    /// <param name="verbose">Enable verbose logging</param>
    /// <param name="excludeRequestModelParameters">Whether to exclude parameters assignable from RequestModel (runtime parameters)</param>
    /// <param name="scope">Optional scope filter - if specified, only tools matching this scope will be returned</param>
    /// <param name="types">Optional: specific types to scan (overrides registry)</param>
    /// <returns>Collection of Tool models ready for MCP</returns>
    public static IReadOnlyList<Talrinix.Optimizely.AIAssistant.Models.Tool>
        ScanRegisteredTypesAndConvertToToolModels(
            bool verbose = false,
            bool excludeRequestModelParameters = true,
            ToolScope? scope = null,
            IReadOnlyList<Type>? types = null)
    {
        var tools = ScanRegisteredTypes(verbose, types, scope);

        return ConvertToToolModels(tools, excludeRequestModelParameters);
    }

    /// <summary>
    /// Lists all tool packs by grouping tools by PackageId and returns package descriptors.
    /// Tool packs are optional collections of third-party tools that can be loaded on demand.
    /// Tools without a PackageId are considered built-in tools and are not included in the result.
    /// </summary>
    /// <param name="scope">Optional scope filter - if specified, only packs with tools matching this scope will be returned</param>
    /// <returns>Collection of package descriptors representing available tool packs</returns>
    public static IReadOnlyList<Models.ToolPackDescriptor> ListToolPacks(ToolScope? scope = null)
    {
        var cachedTools = GetCachedToolInfos(scope);
        // Instructions come from every IToolPack in the service locator, matched to a group by Id
        // ignoring case; a group with no matching pack gets null Instructions.
        var toolPacks = ServiceLocator.Current.GetAllInstances<IToolPack>().ToList();

        // Only packs with at least one scanned tool appear. GroupBy compares PackageId exactly, so
        // "Seo" and "seo" form two descriptors, and each descriptor takes its Scope from its first
        // tool. For example three tools with PackageId "seo" give one descriptor with ToolCount 3.
        return cachedTools
               .Where(tool => !string.IsNullOrEmpty(tool.PackageId))
               .GroupBy(tool => tool.PackageId!)
               .Select(group => new Models.ToolPackDescriptor
               {
                   PackageId = group.Key,
                   Scope = group.First().Scope,
                   ToolCount = group.Count(),
                   Instructions = toolPacks.FirstOrDefault(pack => pack.Id.Equals(group.Key, StringComparison.OrdinalIgnoreCase))?.Instructions
               })
               .ToList();
    }

    /// <summary>
    /// Loads tools from a specific package by PackageId
    /// </summary>
    /// <param name="packageId">The package identifier to filter by</param>
    /// <param name="scope">Optional scope filter</param>
    /// <param name="excludeRequestModelParameters">Whether to exclude parameters assignable from RequestModel (runtime parameters)</param>
    /// <returns>Collection of Tool models ready for MCP</returns>
    public static IReadOnlyList<Talrinix.Optimizely.AIAssistant.Models.Tool> LoadToolPack(
        string packageId,
        ToolScope? scope = null,
        bool excludeRequestModelParameters = true)
    {
        // An empty string also throws ArgumentNullException, not only null.
        if (string.IsNullOrEmpty(packageId))
            throw new ArgumentNullException(nameof(packageId));

        // Keeps only that pack's tools, matched ignoring case; built-in tools are not added.
        var cachedTools = GetCachedToolInfos(scope)
                .Where(tool => string.Equals(tool.PackageId, packageId, StringComparison.OrdinalIgnoreCase));

        return McpToolModelConverter.ConvertToolsToModels(cachedTools, excludeRequestModelParameters).ToList();
    }

    /// <summary>
    /// True for Task, ValueTask, Task&lt;T&gt; and ValueTask&lt;T&gt;; any other type, including a
    /// class derived from Task, gives false.
    /// </summary>
    private static bool IsTaskLike(System.Type t)
    {
        if (t == typeof(Task) || t == typeof(ValueTask))
        {
            return true;
        }
        
        if (t.IsGenericType)
        {
            var td = t.GetGenericTypeDefinition();
            return td == typeof(Task<>) || td == typeof(ValueTask<>);
        }

        return false;
    }
}
