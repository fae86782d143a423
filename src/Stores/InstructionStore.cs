/*
 * Persists instructions as JSON strings in a dynamic data store, keyed by an Id derived from each
 * instruction's Name. Save recomputes that Id and overwrites any row with the same Id. Save, GetById
 * and Delete match the Id ignoring case. Each operation loads all rows and deserializes them to
 * search. The store comes from a factory delegate, so the internal constructor can supply a
 * different one.
 */
using EPiServer.Data.Dynamic;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Talrinix.Optimizely.AIAssistant.Stores;

public class InstructionStore
{
    private readonly static JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    /// <summary>
    /// The factory is invoked on every operation, not once at construction.
    /// </summary>
    private readonly Func<DynamicDataStore> _storeFactory;

    public InstructionStore()
        : this(() => typeof(InstructionEntity).GetOrCreateStore())
    {
    }

    internal InstructionStore(Func<DynamicDataStore> storeFactory)
    {
        _storeFactory = storeFactory ?? throw new ArgumentNullException(nameof(storeFactory));
    }

    private DynamicDataStore GetStore()
    {
        return _storeFactory();
    }

    public void Save(InstructionsDTO dto)
    {
        // This overwrites any Id the caller set, and it changes the caller's object. Names that
        // differ only in punctuation collide: "My Prompt" and "my-prompt" both become "MyPrompt",
        // so saving the second replaces the first.
        dto.Id = NormalizeId(dto.Name);
        var store = GetStore();

        var entity = new InstructionEntity
        {
            Data = JsonSerializer.Serialize(dto, JsonOptions)
        };

        var existing = store
            .Items<InstructionEntity>()
            .ToList()
            .FirstOrDefault(instructionEntity => {
                var x = JsonSerializer.Deserialize<InstructionsDTO>(instructionEntity.Data, JsonOptions);
                // Ids ignore case here too, as in GetById and Delete.
                return string.Equals(x?.Id, dto.Id, StringComparison.OrdinalIgnoreCase);
            });

        var saveEntity = existing ?? new InstructionEntity();
        saveEntity.Data = entity.Data;
        store.Save(saveEntity);
    }

    public IEnumerable<InstructionsDTO> GetAll()
    {
        var store = GetStore();

        return store
            .Items<InstructionEntity>()
            .ToList()
            .Select(instructionEntity => JsonSerializer.Deserialize<InstructionsDTO>(instructionEntity.Data, JsonOptions))
            .Where(dto => dto != null);
    }

    public InstructionsDTO GetById(string id)
    {
        return GetAll()
            .FirstOrDefault(a => string.Equals(a.Id, id, StringComparison.OrdinalIgnoreCase));
    }

    public void Delete(string id)
    {
        var store = GetStore();
        var toDelete = store
            .Items<InstructionEntity>()
            .ToList()
            .FirstOrDefault(instructionEntity => {
                var x = JsonSerializer.Deserialize<InstructionsDTO>(instructionEntity.Data, JsonOptions);
                return string.Equals(x?.Id, id, StringComparison.OrdinalIgnoreCase);
            });
        if (toDelete != null)
            store.Delete(toDelete.Id);
    }

    /// <summary>
    /// Splits the trimmed name on runs of characters outside ASCII letters and digits, capitalizes
    /// the first letter of each piece and joins the pieces. For example, "  ai  writer-v2 " gives
    /// "AiWriterV2". Later letters keep their case, and non-ASCII letters act as separators, so
    /// "Café" gives "Caf". A blank or null name gives an empty string.
    /// </summary>
    public static string NormalizeId(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return string.Empty;
        }

        var parts = Regex.Split(name.Trim(), "[^a-zA-Z0-9]+");
        var normalized = string.Join(string.Empty, parts
            .Where(p => !string.IsNullOrEmpty(p))
            .Select(p => char.ToUpperInvariant(p[0]) + p.Substring(1)));

        return normalized;
    }
}
