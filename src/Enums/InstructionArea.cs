/*
 * Instruction area values. All is zero, so it is the default value.
 */
namespace Talrinix.Optimizely.AIAssistant.Enums;

public enum InstructionArea
{
    All,
    Chat,
    Field,
    ContentType
}
