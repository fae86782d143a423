/*
 * Dynamic data store row that holds one instruction as a JSON string in Data, identified by Id.
 */
using EPiServer.Data;
using EPiServer.Data.Dynamic;

namespace Talrinix.Optimizely.AIAssistant.Stores;

[EPiServerDataStore(AutomaticallyCreateStore = true, AutomaticallyRemapStore = true)]
public class InstructionEntity : IDynamicData
{
    public Identity Id { get; set; }

    public string Data { get; set; }
}
