/*
 * Enum of session context kinds, with Page as its single member.
 */
namespace Talrinix.Optimizely.AIAssistant.Enums;

public enum AISessionContextType
{
    Page
}
