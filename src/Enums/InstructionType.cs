/*
 * Instruction type values. Personal is zero, so it is the default value.
 */
namespace Talrinix.Optimizely.AIAssistant.Enums;

public enum InstructionType
{
    Personal,
    Organization
}
