/*
 * Dynamic data store row that holds one assistant as a JSON string in Data, identified by Id.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Talrinix.Optimizely.AIAssistant.Stores;

[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
public class AssistantEntity : IDynamicData
{
    public Identity Id { get; set; }

    public string Data { get; set; }
}
