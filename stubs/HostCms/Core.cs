// Stand-in for the host CMS content model (EPiServer.Core and friends): content references,
// content items, properties and the loader/repository contracts the add-on calls.
using System.Collections;
using System.Globalization;
using EPiServer.DataAccess;
using EPiServer.Security;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Core
{
    public class ContentReference : IComparable
    {
        public ContentReference() { }
        public ContentReference(int id) { ID = id; }
        public ContentReference(int id, int workId) { ID = id; WorkID = workId; }
        public ContentReference(string complex)
        {
            if (!TryParse(complex, out var parsed)) throw new FormatException("Not a content reference: " + complex);
            ID = parsed.ID; WorkID = parsed.WorkID;
        }

        public int ID { get; set; }
        public int WorkID { get; set; }
        public string ProviderName { get; set; }

        public static readonly ContentReference EmptyReference = new();
        /// <summary>
        /// RootPage starts at ID 1 and GlobalBlockFolder at ID 2 here until something sets them,
        /// whereas EPiServer takes these references from the installed site's data.
        /// </summary>
        public static ContentReference RootPage { get; set; } = new(1);
        public static ContentReference StartPage => EPiServer.Web.SiteDefinition.Current?.StartPage ?? EmptyReference;
        public static ContentReference GlobalBlockFolder { get; set; } = new(2);

        public static bool IsNullOrEmpty(ContentReference reference) => reference is null || reference.ID == 0;

        public static bool TryParse(string text, out ContentReference result) => TryParse(text.AsSpan(), out result);

        /// <summary>
        /// This stub accepts only "id" or "id_workId" and fails on a third segment, unlike
        /// EPiServer, which reads a third segment as the provider name, as in "5_10_provider".
        /// </summary>
        public static bool TryParse(ReadOnlySpan<char> text, out ContentReference result)
        {
            result = EmptyReference;
            var s = text.ToString().Trim();
            var parts = s.Split('_');
            if (parts.Length > 2 || !int.TryParse(parts[0], out var id)) return false;
            var work = 0;
            if (parts.Length == 2 && !int.TryParse(parts[1], out work)) return false;
            result = new ContentReference(id, work);
            return true;
        }

        public ContentReference ToReferenceWithoutVersion() => new(ID);
        public ContentReference CreateReferenceWithoutVersion() => new(ID);
        /// <summary>
        /// ToString, Equals and GetHashCode here ignore ProviderName, so two references with the
        /// same ID and WorkID from different providers compare equal and print alike, unlike
        /// EPiServer, whose equality and string form include the provider.
        /// </summary>
        public override string ToString() => WorkID > 0 ? $"{ID}_{WorkID}" : ID.ToString(CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is ContentReference o && o.ID == ID && o.WorkID == WorkID;
        public override int GetHashCode() => HashCode.Combine(ID, WorkID);
        public int CompareTo(object obj) => obj is ContentReference o ? ID.CompareTo(o.ID) : 1;
        public static bool operator ==(ContentReference a, ContentReference b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ContentReference a, ContentReference b) => !(a == b);
    }

    public class PageReference : ContentReference
    {
        public PageReference(int id) : base(id) { }
    }

    public class PropertyData
    {
        public string Name { get; set; }
        public virtual object Value { get; set; }
        public Type PropertyValueType { get; set; } = typeof(object);
        public bool IsNull => Value is null;
        /// <summary>
        /// Gives the raw Name here, untranslated, whereas EPiServer looks the display name up
        /// through its localization.
        /// </summary>
        public string TranslateDisplayName() => Name;
        public override string ToString() => Value?.ToString() ?? string.Empty;
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly ContentData _owner;
        internal PropertyDataCollection(ContentData owner) { _owner = owner; }

        public PropertyData this[string name]
        {
            get
            {
                var prop = _owner.GetType().GetProperty(name);
                if (prop is not null && prop.CanRead && prop.GetIndexParameters().Length == 0)
                    return new ReflectedProperty(_owner, prop);
                return _owner.Extra.TryGetValue(name, out var value) ? new ExtraProperty(_owner, name) { Name = name } : null;
            }
        }

        public bool TryGetPropertyValue<T>(string name, out T value)
        {
            value = default;
            if (this[name]?.Value is T typed) { value = typed; return true; }
            return false;
        }

        public IEnumerator<PropertyData> GetEnumerator() =>
            _owner.GetType().GetProperties()
                .Where(p => p.DeclaringType?.Assembly != typeof(ContentData).Assembly && p.GetIndexParameters().Length == 0 && p.CanWrite)
                .Select(p => (PropertyData)new ReflectedProperty(_owner, p))
                .Concat(_owner.Extra.Keys.Select(k => new ExtraProperty(_owner, k) { Name = k }))
                .GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private sealed class ReflectedProperty : PropertyData
        {
            private readonly object _target;
            private readonly System.Reflection.PropertyInfo _info;
            public ReflectedProperty(object target, System.Reflection.PropertyInfo info) { _target = target; _info = info; Name = info.Name; PropertyValueType = info.PropertyType; }
            public override object Value { get => _info.GetValue(_target); set { if (_info.CanWrite) _info.SetValue(_target, value); } }
        }

        private sealed class ExtraProperty(ContentData owner, string key) : PropertyData
        {
            public override object Value { get => owner.Extra[key]; set => owner.Extra[key] = value; }
        }
    }

    public interface IContentData
    {
        PropertyDataCollection Property { get; }
    }

    public interface ILocale { CultureInfo Language { get; } }
    public interface ILocalizable : ILocale
    {
        CultureInfo MasterLanguage { get; set; }
        IEnumerable<CultureInfo> ExistingLanguages { get; set; }
    }
    public interface IVersionable
    {
        VersionStatus Status { get; set; }
        DateTime? StartPublish { get; set; }
    }
    public interface IChangeTrackable
    {
        DateTime Changed { get; set; }
        DateTime Saved { get; set; }
    }

    public interface IContent : IContentData
    {
        string Name { get; set; }
        ContentReference ContentLink { get; set; }
        ContentReference ParentLink { get; set; }
        Guid ContentGuid { get; set; }
        int ContentTypeID { get; set; }
        bool IsDeleted { get; set; }
    }

    public interface IReadOnly { bool IsReadOnly { get; } object CreateWritableClone(); }

    public abstract class ContentData : IContentData
    {
        protected ContentData() { Property = new PropertyDataCollection(this); }
        internal Dictionary<string, object> Extra { get; private set; } = new(StringComparer.OrdinalIgnoreCase);
        public PropertyDataCollection Property { get; private set; }
        public object this[string name] { get => Property[name]?.Value; set { var p = Property[name]; if (p is null) Extra[name] = value; else p.Value = value; } }

        /// <summary>
        /// Nothing in this stub makes content read-only, so loaded items can be changed without
        /// this clone, unlike EPiServer, where content from the loader is read-only and setting a
        /// property on it throws until CreateWritableClone is called.
        /// </summary>
        public virtual ContentData CreateWritableClone()
        {
            var clone = (ContentData)MemberwiseClone();
            clone.Property = new PropertyDataCollection(clone);
            clone.Extra = new Dictionary<string, object>(Extra, StringComparer.OrdinalIgnoreCase);
            return clone;
        }

        public Type GetOriginalType() => GetType();
    }

    public abstract class ContentBase : ContentData, IContent, ILocalizable, IVersionable, IChangeTrackable, IContentSecurable
    {
        public string Name { get; set; }
        public ContentReference ContentLink { get; set; } = ContentReference.EmptyReference;
        public ContentReference ParentLink { get; set; } = ContentReference.EmptyReference;
        public Guid ContentGuid { get; set; }
        public int ContentTypeID { get; set; }
        public bool IsDeleted { get; set; }
        public CultureInfo Language { get; set; } = CultureInfo.InvariantCulture;
        public CultureInfo MasterLanguage { get; set; }
        public IEnumerable<CultureInfo> ExistingLanguages { get; set; } = Array.Empty<CultureInfo>();
        public VersionStatus Status { get; set; } = VersionStatus.NotCreated;
        public DateTime? StartPublish { get; set; }
        public DateTime Changed { get; set; }
        public DateTime Saved { get; set; }
        public string URLSegment { get; set; }
        public string PageLanguageBranch => Language?.Name;
        public AccessControlList ACL { get; set; } = new();
        public IContentSecurityDescriptor GetContentSecurityDescriptor() => ACL;
    }

    public class PageData : ContentBase
    {
        public new PageData CreateWritableClone() => (PageData)base.CreateWritableClone();
        public string PageName { get => Name; set => Name = value; }
        public PageReference PageLink => new(ContentLink.ID);
    }

    public class BlockData : ContentData { }

    public class ContentFolder : ContentBase { }

    public class MediaData : ContentBase
    {
        public EPiServer.Framework.Blobs.Blob BinaryData { get; set; }
        public string MimeType { get; set; }
        public new MediaData CreateWritableClone() => (MediaData)base.CreateWritableClone();
    }

    public class ImageData : MediaData
    {
        public EPiServer.Framework.Blobs.Blob Thumbnail { get; set; }
    }

    public class XhtmlString
    {
        private readonly string _html;
        public XhtmlString() : this(string.Empty) { }
        public XhtmlString(string html) { _html = html ?? string.Empty; }
        public string ToHtmlString() => _html;
        public bool IsEmpty => string.IsNullOrWhiteSpace(_html);
        public override string ToString() => _html;
    }

    public class ContentAreaItem
    {
        public ContentReference ContentLink { get; set; }
    }

    public class ContentArea
    {
        public IList<ContentAreaItem> Items { get; } = new List<ContentAreaItem>();
        /// <summary>
        /// Returns every item unfiltered here, whereas EPiServer's FilteredItems drops items the
        /// current user may not see or that are not published.
        /// </summary>
        public IEnumerable<ContentAreaItem> FilteredItems => Items;
        public int Count => Items.Count;
    }

    public enum VersionStatus { NotCreated, CheckedOut, CheckedIn, Published, PreviouslyPublished, Rejected, DelayedPublish, AwaitingApproval }

    public class LanguageSelector
    {
        public LanguageSelector(string language) { Language = language; }
        public string Language { get; }
    }

    public class ContentEventArgs : EventArgs
    {
        public ContentEventArgs(IContent content) { Content = content; ContentLink = content?.ContentLink; }
        public IContent Content { get; set; }
        public ContentReference ContentLink { get; set; }
    }

    public interface IContentEvents
    {
        event EventHandler<ContentEventArgs> CreatedContent;
        event EventHandler<ContentEventArgs> PublishedContent;
        event EventHandler<ContentEventArgs> SavedContent;
    }

    public class ContentVersion
    {
        public ContentReference ContentLink { get; set; }
        public string LanguageBranch { get; set; }
        public bool IsMasterLanguageBranch { get; set; }
        public VersionStatus Status { get; set; }
        public DateTime Saved { get; set; }
        public string Name { get; set; }
        public string SavedBy { get; set; }
    }

    public class ContentNotFoundException : Exception
    {
        public ContentNotFoundException(string message) : base(message) { }
    }
}

namespace EPiServer
{
    using EPiServer.Core;

    public interface IContentLoader
    {
        T Get<T>(ContentReference contentLink) where T : IContentData;
        T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        T Get<T>(Guid contentGuid) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, CultureInfo language, out T content) where T : IContentData;
        bool TryGet<T>(ContentReference contentLink, LanguageSelector selector, out T content) where T : IContentData;
        bool TryGet<T>(Guid contentGuid, out T content) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData;
        IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language) where T : IContentData;
        IEnumerable<ContentReference> GetDescendents(ContentReference contentLink);
        IEnumerable<IContent> GetAncestors(ContentReference contentLink);
    }

    public interface IContentRepository : IContentLoader
    {
        ContentReference Save(IContent content, SaveAction action, AccessLevel access);
        ContentReference Save(IContent content, SaveAction action);
        T GetDefault<T>(ContentReference parentLink) where T : IContentData;
        T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContentData;
        void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access);
    }

    public interface IContentVersionRepository
    {
        IEnumerable<ContentVersion> List(ContentReference contentLink);
        IEnumerable<ContentVersion> List(ContentReference contentLink, string language);
        ContentVersion Load(ContentReference contentLink);
        ContentVersion LoadPublished(ContentReference contentLink, string language);
        ContentVersion LoadCommonDraft(ContentReference contentLink, string language);
    }
}

namespace EPiServer.DataAccess
{
    [Flags]
    public enum SaveAction { None = 0, Save = 1, CheckIn = 2, Publish = 3, Reject = 4, CheckOut = 5, Schedule = 6, ForceNewVersion = 0x80, ForceCurrentVersion = 0x100, SkipValidation = 0x400, Default = 0x1000 }
}

namespace EPiServer.Security
{
    using System.Security.Principal;

    [Flags]
    public enum AccessLevel { NoAccess = 0, Read = 1, Create = 2, Edit = 4, Delete = 8, Publish = 16, Administer = 32, FullAccess = 63 }

    public interface IContentSecurable { IContentSecurityDescriptor GetContentSecurityDescriptor(); }

    public interface IContentSecurityDescriptor
    {
        bool HasAccess(IPrincipal principal, AccessLevel access);
    }

    /// <summary>Role name to access level; an empty list grants everyone everything.</summary>
    public class AccessControlList : Dictionary<string, AccessLevel>, IContentSecurityDescriptor
    {
        public bool HasAccess(IPrincipal principal, AccessLevel access)
        {
            if (Count == 0) return true;
            return this.Any(e => (e.Key == "Everyone" || (principal?.IsInRole(e.Key) ?? false)) && (e.Value & access) == access);
        }
    }

    /// <summary>The principal of the current request.</summary>
    public static class PrincipalAccessor
    {
        public static IPrincipal Current => PrincipalInfo.CurrentPrincipal;
    }

    public static class PrincipalInfo
    {
        private static readonly AsyncLocal<IPrincipal> _current = new();
        public static IPrincipal CurrentPrincipal
        {
            get => _current.Value ?? EPiServer.ServiceLocation.ServiceLocator.Current?.GetService<Microsoft.AspNetCore.Http.IHttpContextAccessor>()?.HttpContext?.User ?? new GenericPrincipal(new GenericIdentity(""), Array.Empty<string>());
            set => _current.Value = value;
        }
    }
}
