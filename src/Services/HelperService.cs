/*
 * Static helpers for the assistant: reading the current site's hosts and languages, stripping tags
 * and entities from editor text, finding an AIAssistantAttribute on a content property by
 * reflection, building shortcut menu strings from the registered IPromptShortcut instances, and
 * flattening content properties into text or JSON for prompts. Menu strings join top-level entries
 * with "||". Each entry is a shortcut name, optionally followed by "|"-separated child names or,
 * for the translate shortcut, the culture's English name. No state is kept beyond the static
 * readonly fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using Talrinix.Optimizely.AIAssistant.Extensions;
using Talrinix.Optimizely.AIAssistant.Models;
using Talrinix.Optimizely.AIAssistant.Shortcuts;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.Web;

namespace Talrinix.Optimizely.AIAssistant.Services;

internal class HelperService
{
    /// <summary>
    /// At least one character must sit between the brackets, so "&lt;&gt;" is not treated as HTML,
    /// while RemoveHtmlTags uses "&lt;[^&gt;]*&gt;" and does strip "&lt;&gt;"; text such as "a &lt;
    /// b &gt; c" also matches.
    /// </summary>
    readonly static string HtmlPattern = @"<[^>]+>";

    internal static readonly string DefaultApiUrl = "https://assistant-api.example";

    /// <summary>
    /// One connection pool for the clients that controllers create per request, so their sockets are reused.
    /// </summary>
    internal static readonly HttpMessageHandler SharedHandler = new SocketsHttpHandler();

    /// <summary>
    /// Messages for a shortcut that has no input, or that is used outside the rich text editor.
    /// </summary>
    internal const string ShortcutMissingInput = "The input field is empty";
    internal const string ShortcutMissingInputRTE = "Please highlight the text that you would like the AI to process";
    internal const string ShortcutNotApplicable = "This shortcut can only be used in the rich text editor";

    /// <summary>
    /// True when the current site is listed in the DisabledSites option.
    /// </summary>
    internal static bool IsSiteDisabled(AIAssistantOptions options) =>
        options.DisabledSites?.Contains(SiteDefinition.Current?.Name, StringComparer.OrdinalIgnoreCase) == true;

    /// <summary>
    /// The current site's URL, or the first named host for the culture when the site has none.
    /// </summary>
    internal static string GetCurrentSiteWithFallback(System.Globalization.CultureInfo currentCulture) =>
        SiteDefinition.Current?.SiteUrl?.ToString() ?? GetSites(currentCulture).FirstOrDefault()?.Url;
    
    /// <summary>
    /// "x&lt;br&gt;y" is true and "a &lt; b" is false because no closing bracket follows; a null
    /// input makes Regex.IsMatch throw.
    /// </summary>
    internal static bool ContainsHtml(string input) => Regex.IsMatch(input, HtmlPattern);

    /// <summary>
    /// Hosts named "*" are dropped, so the list holds only named hosts, in the order GetHosts
    /// returns them.
    /// </summary>
    internal static List<SiteModel> GetSites(System.Globalization.CultureInfo currentCulture)
    {
        var hosts = SiteDefinition.Current
                        .GetHosts(currentCulture, true)
                        .Where(h => h.Name != "*")
                        .Select(h => new
                        {
                            Name = h.Name,
                            Url = h.Url
                        });

        var sites = new List<SiteModel>();

        foreach (var host in hosts)
        {
            sites.Add(new SiteModel()
            {
                Name = host.Name,
                Url = host.Url.ToString()
            });
        }

        return sites;
    }

    /// <summary>
    /// Only tags go, entities and whitespace stay, so "&lt;p&gt;Hi&amp;nbsp;&lt;/p&gt;" becomes
    /// "Hi&amp;nbsp;".
    /// </summary>
    internal static string RemoveHtmlTags(string inputText)
    {
        // Regular expression pattern to match HTML tags
        string htmlPattern = "<[^>]*>";
        // Replace HTML tags with an empty string
        return Regex.Replace(inputText, htmlPattern, string.Empty);
    }

    /// <summary>
    /// The order of steps matters: "&lt;p&gt;&amp;nbsp;#tone&lt;/p&gt;" loses its tags, then
    /// trimming finds no leading space, then the entity is removed, leaving "#tone" (true).
    /// Whitespace uncovered by entity removal is not trimmed, so "&amp;nbsp; #tone" ends as "
    /// #tone" (false).
    /// </summary>
    internal static bool IsCommand(string inputText)
    {
        inputText = HelperService.RemoveHtmlTags(inputText).TrimStart();
        inputText = HelperService.RemoveEncodedChars(inputText);
        return inputText.StartsWith("#");
    }

    internal static string RemoveEncodedChars(string inputText)
    {
        // Any run from "&" to the next ";" is removed, so "a &amp; b" becomes "a  b" with a double
        // space.
        string encodedCharsPattern = "&[^;]+;";
        // A lone "&" with no later ";" is kept as it is.
        return Regex.Replace(inputText, encodedCharsPattern, string.Empty);
    }

    /// <summary>
    /// Standard Uri resolution applies: with a base path "/api", relative "v1" yields "/v1", but
    /// with "/api/" it yields "/api/v1"; a relative part starting with "/" replaces the whole path,
    /// and an absolute one replaces the base. A base that is not an absolute URI throws
    /// UriFormatException.
    /// </summary>
    internal static string CombineUrls(string baseUrl, string relativeUrl)
    {
        var baseUri = new Uri(baseUrl);
        var combinedUri = new Uri(baseUri, relativeUrl);
        return combinedUri.ToString();
    }

    /// <summary>
    /// Loads the content by id with its version stripped and without passing a culture, then
    /// delegates to GetPropertyAttributes; returns null when the content cannot be loaded.
    /// </summary>
    public static AIAssistantAttribute GetAttribute(IContentLoader contentLoader, string? contentid, System.Globalization.CultureInfo currentCulture, string propname)
    {
        if (contentLoader.TryGet<IContent>(new ContentReference(contentid).ToReferenceWithoutVersion(), out var content))
        {
            return GetPropertyAttributes(content, propname);
        }
        return null;
    }

    /// <summary>
    /// Scans every public instance member, not just properties, comparing names case-insensitively.
    /// It returns the first non-null AIAssistantAttribute on the first matching member that has
    /// one. If a same-named member has none, the scan moves on to the next match.
    /// </summary>
    public static AIAssistantAttribute? GetPropertyAttributes(IContent? content, string propName)
    {
        if (content == null)
        {
            return null;
        }

        var contentType = content.GetType();
        var members = contentType.GetMembers(BindingFlags.Public | BindingFlags.Instance);
        foreach (var member in members)
        {
            if (member.Name.ToLower() == propName.ToLower())
            {
                var assistantAttributes = member.GetCustomAttributes<AIAssistantAttribute>();
                foreach (var item in assistantAttributes)
                {
                    if (item != null)
                    {
                        return item;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// With no attribute or no Shortcuts list, the menu comes from every enabled registered
    /// shortcut, ordered by SortOrder. Only parentless ones become entries, and enabled shortcuts
    /// with a ParentName supply the children, so "A||B|B1|B2" means B has children B1 and B2.
    /// Otherwise the attribute's own type list decides the menu.
    /// </summary>
    public static string GetShortcutsString(AIAssistantAttribute attr, System.Globalization.CultureInfo currentLang)
    {
        if (attr == null || attr?.Shortcuts == null)
        {
            var shortcuts = ServiceLocator.Current.GetAllInstances<IPromptShortcut>()
                .Where(x => x.Enabled)
                .OrderBy(r => r.SortOrder)
                .ToList();
            
            // Children are not sorted, so they appear in registration order rather than by
            // SortOrder.
            var subShortcuts = ServiceLocator.Current.GetAllInstances<IPromptShortcut>()
                .Where(s => s.ParentName != null && s.Enabled)
                .ToList();
            
            var result = new List<string>();
            foreach (var shortcut in shortcuts.Where(s => s.ParentName == null))
            {
                result.Add(CheckIfHasSubMenu(shortcut, subShortcuts, currentLang));
            }
            return string.Join("||", result);
        }
        return GetShortcutsStringFromTypes(attr.Shortcuts, currentLang);
    }

    /// <summary>
    /// Same as GetShortcutsString, except that top-level entries are filtered by
    /// EnabledInRichTextEditor, while children are still filtered by Enabled alone.
    /// </summary>
    public static string GetShortcutsStringRTE(IContent? content, string propName, System.Globalization.CultureInfo currentLang)
    {
        var attr = GetPropertyAttributes(content, propName);
        if (attr == null || attr?.Shortcuts == null)
        {
            var shortcuts = ServiceLocator.Current.GetAllInstances<IPromptShortcut>()
                .Where(x => x.EnabledInRichTextEditor)
                .OrderBy(r => r.SortOrder)
                .ToList();
            
            var subShortcuts = ServiceLocator.Current.GetAllInstances<IPromptShortcut>()
                .Where(s => s.ParentName != null && s.Enabled)
                .ToList();
            
            var result = new List<string>();
            foreach (var shortcut in shortcuts.Where(s => s.ParentName == null))
            {
                result.Add(CheckIfHasSubMenu(shortcut, subShortcuts, currentLang));
            }
            return string.Join("||", result);
        }
        return GetShortcutsStringFromTypes(attr.Shortcuts, currentLang);
    }

    /// <summary>
    /// The settings' roles and the property attribute's roles (null when the property has no
    /// attribute) are handed to EditorDescriptorHelper, which decides the result.
    /// </summary>
    public static bool IsUserInRole(IContent? content, string propName, System.Globalization.CultureInfo currentLang)
    {
        var attr = GetPropertyAttributes(content, propName);
        return EditorDescriptorHelper.IsUserInRole(ServiceLocator.Current.GetInstance<IAssistantSettings>()?.Roles, attr?.Roles);
    }

    /// <summary>
    /// Entries that are not Type objects are skipped, and each type is matched to a registered
    /// instance by full name, with unmatched types dropped. Enabled is not checked and the array
    /// order is kept. Children come only from this same list, so a child listed without its parent
    /// never shows, and a duplicated type gives a duplicated entry.
    /// </summary>
    public static string GetShortcutsStringFromTypes(object[] typeArr, System.Globalization.CultureInfo currentLang)
    {
        var repo = ServiceLocator.Current.GetAllInstances<IPromptShortcut>();
        var result = new List<string>();
        var shortcuts = new List<IPromptShortcut>();
        foreach (var type in typeArr)
        {
            if (type is Type t)
            {
                var prompt = GetShortcut(t, repo);
                if (prompt != null)
                {
                    shortcuts.Add(prompt);
                }
            }
        }
        var subShortcuts = shortcuts.Where(s => s.ParentName != null).ToList();
        foreach (var shortcut in shortcuts)
        {
            if (shortcut.ParentName == null)
            {
                result.Add(CheckIfHasSubMenu(shortcut, subShortcuts, currentLang));
            }
        }
        return string.Join("||", result);
    }

    /// <summary>
    /// A shortcut with children returns "Name|child1|child2" and never gets the language suffix.
    /// Without children, the translate shortcut gets the culture's English name appended, so fr-FR
    /// gives its name followed by "|French (France)"; any other shortcut returns just its name.
    /// </summary>
    private static string? CheckIfHasSubMenu(IPromptShortcut? prompt, IEnumerable<IPromptShortcut> subShortcuts, System.Globalization.CultureInfo currentLang)
    {
        if (subShortcuts.Any())
        {
            var subs = subShortcuts.Where(s => s.ParentName == prompt.Name).ToList();
            if (subs.Any())
            {
                return $"{prompt.Name}|{string.Join("|", subs.Select(s => s.Name))}";
            }
        }
        // append the language name to the end of the string to display it in the language menu and handle the shortcut action
        if (prompt.Name == TranslatePromptShortcut.GetName)
        {
            return $"{prompt.Name}|{currentLang.EnglishName}";
        }
        else
        {
            return $"{prompt.Name}";
        }
    }

    /// <summary>
    /// Matching is by type full name, not type identity, and the first registered instance with
    /// that name wins.
    /// </summary>
    internal static IPromptShortcut? GetShortcut(Type type, IEnumerable<IPromptShortcut> allShortcuts)
    {
        foreach (var shortcut in allShortcuts)
        {
            if (type.FullName == shortcut.GetType().FullName)
            {
                return shortcut;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the enabled language branches from the language branch repository.
    /// </summary>
    public static IEnumerable<LanguageBranch> GetSiteLangs() => ServiceLocator.Current.GetInstance<ILanguageBranchRepository>().ListEnabled();

    /// <summary>
    /// The iterator is lazy, so the regex runs, and a null text throws, only when results are
    /// enumerated. The match is non-greedy, so "::a:: and ::b::" gives "::a::" and "::b::", each
    /// with an empty value. Repeated tokens are yielded again, and "::::" yields a key with an
    /// empty name.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, string>> FindPlaceHolders(string text)
    {
        var pattern = @"::(.*?)::"; // Regex pattern to match double colon around property name`s
        MatchCollection matches = Regex.Matches(text, pattern);

        foreach (Match match in matches)
        {
            var propName = match.Groups[1].Value;
            yield return new KeyValuePair<string, string>($"::{propName}::", string.Empty);
        }
    }

    /// <summary>
    /// Takes the first property whose translated display name or name equals propname ignoring
    /// case. If its value ends up empty, it continues with later matching properties. Returns null
    /// when none yields text.
    /// </summary>
    internal static string? GetContentFromObject(IContent currentContent, string propname, bool isHtml)
    {
        foreach (var prop in currentContent.Property)
        {
            if (prop?.TranslateDisplayName().ToLower() == propname.ToLower() || prop?.Name.ToLower() == propname.ToLower())
            {
                string? value;
                // The ContentArea type is recognised by full name string. An area that is null or
                // has no items falls through to the plain value below.
                if (prop.PropertyValueType.FullName == "EPiServer.Core.ContentArea")
                {
                    ContentArea? contentArea = prop.Value as ContentArea;
                    var items = contentArea?.ToContent<IContent>();

                    // Extract content from each item in the collection
                    if (items != null && items.Count > 0)
                    {
                        var valuesList = new List<string>();

                        foreach (var item in items)
                        {
                            var itemContent = GetContentFromObject(item);
                            if (!string.IsNullOrEmpty(itemContent))
                            {
                                valuesList.Add(itemContent);
                            }
                        }
                        if (valuesList.Count > 0)
                        {
                            // Each item's text is itself a JSON array from the single-argument
                            // overload, so the result is an array of arrays, e.g.
                            // "[[{...}],[{...}]]".
                            return "[" + string.Join(",", valuesList.ToArray()) + "]";
                        }
                        return string.Empty;
                    }
                }
                value = prop.Value as string ?? prop.Value?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    if (!isHtml)
                    {
                        value = StripHtml(value);
                    }
                    // Stripping can empty the value, as with "<br/>", in which case the loop goes
                    // on.
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value;
                    }
                }
            }
        }
        return null;
    }

    private static string StripHtml(string input)
    {
        // "<p>Hi</p>\n<p>there</p>" becomes "Hi\nthere" and then "Hi there" once whitespace runs
        // are collapsed and trimmed.
        string withoutTags = Regex.Replace(input, "<.*?>", "");
        return Regex.Replace(withoutTags, @"\s+", " ").Trim();
    }

    // returns a JSON array containing the content of the passed IContent object
    internal static string? GetContentFromObject(IContent currentContent)
    {
        var contentList = new List<KeyValuePair<string, string?>>();
        var members = currentContent.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance);
        foreach (var member in members)
        {
            // A member is included only when it has both AIUseToAnalyzeContentAttribute and a
            // DisplayAttribute; the key is the Display name, or the member name when that is null.
            var analyzeAttributes = member.GetCustomAttributes<AIUseToAnalyzeContentAttribute>();
            if (analyzeAttributes.Any())
            {
                var displayAttributes = member.GetCustomAttributes<DisplayAttribute>();
                string? value = currentContent.Property[member.Name]?.ToString();

                if (displayAttributes.Any())
                {
                    var displayName = displayAttributes.First()?.Name ?? member.Name;

                    if (currentContent.Property[member.Name].PropertyValueType.FullName == "EPiServer.Core.ContentArea")
                    {
                        ContentArea? contentArea = currentContent.Property[member.Name].Value as ContentArea;
                        var items = contentArea?.ToContent<IContent>();

                        // Extract content from each item in the collection
                        if (items != null && items.Count > 0)
                        {
                            foreach (var item in items)
                            {
                                // Nested areas recurse, and each item's JSON text is stored as a
                                // string value, so it is escaped inside the outer JSON. Because an
                                // empty string is not null, items with nothing to contribute still
                                // add an entry with an empty value.
                                var itemContent = GetContentFromObject(item);
                                if (itemContent != null)
                                {
                                    contentList.Add(new KeyValuePair<string, string?>(displayName, itemContent));
                                }
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(value))
                    {
                        contentList.Add(new KeyValuePair<string, string?>(displayName, value));
                    }
                }
            }
        }
        if (contentList.Any())
        {
            var value = JsonSerializer.Serialize(contentList.ToArray());
            // KeyValuePair serialises as {"Key":...,"Value":...}, and this renames the first
            // field, giving e.g. [{"Property":"Title","Value":"Hi"}]. Nested item strings were
            // already renamed by their own call.
            return Regex.Replace(value, @"{""Key""", @"{""Property""");
        }
        // Returns an empty string, not null, when no member qualified.
        return string.Empty;
    }

    /// <summary>
    /// Prefers the PageLanguageBranch property's text. When it is null, the content's Language
    /// object is read by reflection and its Name is used (such as "en"). Null content gives null.
    /// </summary>
    public static string? GetLanguage(IContent content)
    {
        if (content is null)
        {
            return null;
        }

        string? lang = content.Property["PageLanguageBranch"]?.ToString();
        if (lang == null)
        {
            var langObj = GetNestedPropertyValue(content, "Language");
            if (langObj != null)
            {
                lang = GetPropertyValue(langObj, "Name") as string;
            }
        }
        return lang;
    }

    /// <summary>
    /// Returns null for a null object, a missing property or a property without a getter.
    /// </summary>
    public static object? GetPropertyValue(object obj, string propertyName)
    {
        var propertyInfo = obj?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        if (propertyInfo != null && propertyInfo.CanRead)
        {
            return propertyInfo.GetValue(obj);
        }

        return null;
    }

    /// <summary>
    /// Returns the first attribute of type T on the named public property, or null under the same
    /// conditions as GetPropertyValue.
    /// </summary>
    public static T? GetPropertyAttribute<T>(object obj, string propertyName) where T : Attribute
    {
        var propertyInfo = obj?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        if (propertyInfo != null && propertyInfo.CanRead)
        {
            return propertyInfo.GetCustomAttributes<T>().FirstOrDefault();
        }

        return null;
    }

    /// <summary>
    /// Walks a dotted path such as "Language.Name" one public property at a time. A null value or
    /// an unknown name at any step returns null.
    /// </summary>
    public static object? GetNestedPropertyValue(object obj, string nestedPropertyName)
    {
        var properties = nestedPropertyName.Split('.');
        var currentObject = obj;

        foreach (var property in properties)
        {
            if (currentObject == null)
            {
                return null;
            }

            var propertyInfo = currentObject.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance);
            if (propertyInfo == null)
            {
                return null;
            }

            currentObject = propertyInfo.GetValue(currentObject);
        }

        return currentObject;
    }

    /// <summary>
    /// Without a shortcut name, the text is returned unchanged. The shortcut is looked up by exact,
    /// case-sensitive name, and the content is loaded in the given culture. Only when both succeed
    /// is the text replaced by the shortcut's generated prompt. An unknown name and unloadable
    /// content both return the original text with a null shortcut.
    /// </summary>
    internal static (string?, IPromptShortcut?) CheckShortcuts(string? shortcutName, string? contentid, System.Globalization.CultureInfo currentCulture, string propname, string? text, bool isRichTextEditor, IContentLoader contentLoader)
    {
        if (string.IsNullOrEmpty(shortcutName))
        {
            return (text, null);
        }
        var shortcut = ServiceLocator.Current.GetAllInstances<IPromptShortcut>()
            .FirstOrDefault(x => x.Name == shortcutName);
        
        if (shortcut != null && contentLoader.TryGet<IContent>(new ContentReference(contentid), currentCulture, out var content))
        {
            return (shortcut.GeneratePrompt(text, content, currentCulture, propname, isRichTextEditor), shortcut);
        }

        return (text, null);
    }
}
