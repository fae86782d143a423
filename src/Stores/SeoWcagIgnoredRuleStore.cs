/*
 * Keeps the whole list of ignored SEO/WCAG rules as one JSON string in a single row of a named
 * dynamic data store, with optimistic concurrency. The revision is the SHA-256 hex of the stored
 * JSON, or "empty" when nothing is stored. Get and TrySave both run through ExecuteLocked keyed by
 * the store name. TrySave writes only while the caller's revision still matches, and it returns
 * null on a mismatch.
 */
using EPiServer.Data;
using EPiServer.Data.Cache;
using EPiServer.Data.Dynamic;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Stores;

public sealed class SeoWcagIgnoredRuleStore
{
    /// <summary>
    /// This fixed identity names the single row, so every save replaces the same item.
    /// </summary>
    private static readonly Guid RuleSetId = new("80e80d45-9f2d-49eb-9a11-d52b053ac28b");
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    private const string StoreName = "Talrinix.Optimizely.AIAssistant.SeoWcagIgnoredRules";
    private const string DataField = "data";
    private readonly DynamicDataStoreFactory _stores;
    private readonly IDatabaseExecutor _database;
    private readonly CacheProvider _cache;

    public SeoWcagIgnoredRuleStore(DynamicDataStoreFactory stores, IDatabaseExecutor database, CacheProvider cache)
    {
        _stores = stores;
        _database = database;
        _cache = cache;
    }

    public SeoWcagIgnoredRules Get() => _database.ExecuteLocked(StoreName, () =>
    {
        var data = ReadData(_stores.GetStore(StoreName));
        var rules = data is null ? Array.Empty<SeoWcagIgnoredRule>() : JsonSerializer.Deserialize<SeoWcagIgnoredRule[]>(data, JsonOptions);

        return new SeoWcagIgnoredRules(rules, GetRevision(data));
    });

    public SeoWcagIgnoredRules TrySave(SeoWcagIgnoredRules request)
    {
        var data = JsonSerializer.Serialize(request.Rules, JsonOptions);
        var revision = GetRevision(data);

        return _database.ExecuteLocked(StoreName, () =>
        {
            var store = _stores.GetStore(StoreName);
            var existing = ReadData(store);
            // If identical JSON is already stored, the call succeeds even with a stale revision,
            // because nothing would change.
            if (string.Equals(existing, data, StringComparison.Ordinal))
                return new SeoWcagIgnoredRules(request.Rules, revision);

            // For example, a caller that read "empty" can save only while no data exists. If
            // another save ran first, the hashes differ and null reports the conflict.
            if (!string.Equals(GetRevision(existing), request.Revision, StringComparison.Ordinal))
                return null;

            // The store is created on the first real write, with one string column named "data".
            store ??= _stores.CreateStore(StoreName, new Dictionary<string, Type> { [DataField] = typeof(string) });
            store.Save(new PropertyBag { [DataField] = data }, Identity.NewIdentity(RuleSetId));
            return new SeoWcagIgnoredRules(request.Rules, revision);
        });
    }

    private string ReadData(DynamicDataStore store)
    {
        if (store is null)
            return null;

        // The cache entry keyed by the row identity's string is removed before each load.
        _cache.Remove(RuleSetId.ToString());
        var values = store.LoadAsPropertyBag(Identity.NewIdentity(RuleSetId));
        return values is null ? null : (string)values[DataField];
    }

    private static string GetRevision(string data) => data is null ? "empty" : Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data)));
}
