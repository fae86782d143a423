/*
 * Persists assistants as JSON strings in the dynamic data store for AssistantEntity, using Name as
 * the effective key. Save, GetByName and Delete each load every row and deserialize it to find a
 * match, so their cost grows with the number of stored assistants. Names compare with ordinal,
 * case-sensitive equality.
 */
using EPiServer.Data.Dynamic;
using System.Linq;
using System.Text.Json;

namespace Talrinix.Optimizely.AIAssistant.Stores;

public class AssistantStore
{
    /// <summary>
    /// Case-insensitive reading lets JSON with keys in any case load. The JsonPropertyName
    /// attributes on AssistantDTO still fix the names that are written.
    /// </summary>
    private readonly static JsonSerializerOptions JsonOptions = new JsonSerializerOptions
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    private DynamicDataStore GetStore()
    {
        return typeof(AssistantEntity).GetOrCreateStore();
    }

    public void Save(AssistantDTO dto)
    {
        var store = GetStore();

        var entity = new AssistantEntity
        {
            Data = JsonSerializer.Serialize(dto, JsonOptions)
        };

        // The first row whose stored Name equals dto.Name is reused. Saving "Writer" twice
        // therefore leaves one row, holding the newer JSON.
        var existing = store
            .Items<AssistantEntity>()
            .ToList()
            .FirstOrDefault(assistantEntity => {
                var x = JsonSerializer.Deserialize<AssistantDTO>(assistantEntity.Data, JsonOptions);
                return x?.Name == dto.Name;
            });

        var saveEntity = existing ?? new AssistantEntity();
        saveEntity.Data = entity.Data;
        store.Save(saveEntity);
    }

    public IEnumerable<AssistantDTO> GetAll()
    {
        var store = GetStore();

        // All rows are read before deserializing, and rows that deserialize to null are dropped.
        return store
            .Items<AssistantEntity>()
            .ToList()
            .Select(assistantEntity => JsonSerializer.Deserialize<AssistantDTO>(assistantEntity.Data, JsonOptions))
            .Where(dto => dto != null);
    }

    public AssistantDTO GetByName(string name)
    {
        return GetAll().FirstOrDefault(assistant => assistant.Name == name);
    }

    public void Delete(string name)
    {
        var store = GetStore();
        // Only the first matching row is removed. Nothing happens when no name matches.
        var toDelete = store
            .Items<AssistantEntity>()
            .ToList()
            .FirstOrDefault(assistantEntity => {
                var x = JsonSerializer.Deserialize<AssistantDTO>(assistantEntity.Data, JsonOptions);
                return x?.Name == name;
            });
        if (toDelete != null)
            store.Delete(toDelete.Id);
    }
}
