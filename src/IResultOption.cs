/*
 * Contract with one settable flag for rich text editor availability.
 */
namespace Talrinix.Optimizely.AIAssistant
{
    public interface IResultOption
    {
        public bool EnabledInRichTextEditor { get; set; }
    }
}
