// Stand-in for the host CMS content database: one in-memory store that loads, saves, versions and
// publishes content per language, lists children and ancestors, and raises the content events.
using System.Globalization;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;

namespace EPiServer
{
    public class InMemoryContentStore : IContentRepository, IContentVersionRepository, IContentEvents, IContentTypeRepository
    {
        private sealed class Node
        {
            public int Id;
            public Guid Guid;
            public int ParentId;
            public string MasterLanguage;
            public readonly List<ContentBase> Versions = new();
        }

        private readonly object _gate = new();
        private readonly Dictionary<int, Node> _nodes = new();
        private readonly List<ContentType> _types = new();
        private int _nextId = 10;
        private int _nextWorkId = 1;

        public event EventHandler<ContentEventArgs> CreatedContent;
        public event EventHandler<ContentEventArgs> PublishedContent;
        public event EventHandler<ContentEventArgs> SavedContent;

        // Content types

        public ContentType Load(Type modelType)
        {
            lock (_gate)
            {
                var type = _types.FirstOrDefault(t => t.ModelType == modelType);
                if (type is null)
                {
                    type = new ContentType { ID = _types.Count + 1, Name = modelType.Name, DisplayName = modelType.Name, ModelType = modelType };
                    _types.Add(type);
                }
                return type;
            }
        }

        public ContentType Load(int id) { lock (_gate) return _types.FirstOrDefault(t => t.ID == id); }
        public IEnumerable<ContentType> List() { lock (_gate) return _types.ToList(); }

        // Loading

        private ContentBase Find(ContentReference link, string language)
        {
            if (ContentReference.IsNullOrEmpty(link) || !_nodes.TryGetValue(link.ID, out var node)) return null;
            if (link.WorkID > 0) return node.Versions.FirstOrDefault(v => link.WorkID == v.ContentLink.WorkID);
            var lang = language ?? node.MasterLanguage;
            var inLang = node.Versions.Where(v => v.Language.Name == lang).ToList();
            if (inLang.Count == 0) inLang = node.Versions.Where(v => v.Language.Name == node.MasterLanguage).ToList();
            // The stored version object itself is returned, and Prepare then sets its
            // ExistingLanguages. Optimizely's loader gives out read-only instances instead.
            return inLang.LastOrDefault(v => v.Status == VersionStatus.Published) ?? inLang.LastOrDefault();
        }

        private T Prepare<T>(ContentBase version, Node node)
        {
            version.ExistingLanguages = node.Versions.Select(v => v.Language.Name).Distinct().Select(n => new CultureInfo(n)).ToList();
            return version is T typed ? typed : default;
        }

        public bool TryGet<T>(ContentReference contentLink, CultureInfo language, out T content) where T : IContentData
        {
            lock (_gate)
            {
                var found = Find(contentLink, language?.Name);
                content = found is null ? default : Prepare<T>(found, _nodes[contentLink.ID]);
                return content is not null;
            }
        }

        public bool TryGet<T>(ContentReference contentLink, out T content) where T : IContentData => TryGet(contentLink, (CultureInfo)null, out content);
        public bool TryGet<T>(ContentReference contentLink, LanguageSelector selector, out T content) where T : IContentData =>
            TryGet(contentLink, string.IsNullOrEmpty(selector?.Language) ? null : new CultureInfo(selector.Language), out content);

        public bool TryGet<T>(Guid contentGuid, out T content) where T : IContentData
        {
            int id;
            lock (_gate) id = _nodes.Values.FirstOrDefault(n => n.Guid == contentGuid)?.Id ?? 0;
            content = default;
            return id != 0 && TryGet(new ContentReference(id), out content);
        }

        public T Get<T>(ContentReference contentLink, CultureInfo language) where T : IContentData =>
            TryGet(contentLink, language, out T content) ? content : throw new ContentNotFoundException($"Content {contentLink} was not found");
        public T Get<T>(ContentReference contentLink) where T : IContentData => Get<T>(contentLink, (CultureInfo)null);
        public T Get<T>(Guid contentGuid) where T : IContentData =>
            TryGet(contentGuid, out T content) ? content : throw new ContentNotFoundException($"Content {contentGuid} was not found");

        private List<int> ChildIds(int parentId) { lock (_gate) return _nodes.Values.Where(n => n.ParentId == parentId).Select(n => n.Id).OrderBy(i => i).ToList(); }

        public IEnumerable<T> GetChildren<T>(ContentReference contentLink, CultureInfo language) where T : IContentData =>
            ChildIds(contentLink.ID).Select(id => TryGet(new ContentReference(id), language, out T c) ? c : default).Where(c => c is not null).ToList();
        public IEnumerable<T> GetChildren<T>(ContentReference contentLink) where T : IContentData => GetChildren<T>(contentLink, null);

        public IEnumerable<ContentReference> GetDescendents(ContentReference contentLink) =>
            ChildIds(contentLink.ID).SelectMany(id => new[] { new ContentReference(id) }.Concat(GetDescendents(new ContentReference(id)))).ToList();

        public IEnumerable<IContent> GetAncestors(ContentReference contentLink)
        {
            var result = new List<IContent>();
            lock (_gate)
            {
                var id = _nodes.TryGetValue(contentLink.ID, out var node) ? node.ParentId : 0;
                while (id != 0 && _nodes.TryGetValue(id, out var parent))
                {
                    result.Add(Find(new ContentReference(id), null));
                    id = parent.ParentId;
                }
            }
            return result;
        }

        // Saving

        public T GetDefault<T>(ContentReference parentLink, CultureInfo language) where T : IContentData
        {
            var content = Activator.CreateInstance<T>();
            if (content is ContentBase c)
            {
                c.ParentLink = parentLink;
                c.ContentGuid = Guid.NewGuid();
                c.ContentTypeID = Load(typeof(T)).ID;
                c.Language = language ?? CultureInfo.InvariantCulture;
            }
            return content;
        }

        public T GetDefault<T>(ContentReference parentLink) where T : IContentData => GetDefault<T>(parentLink, null);

        public ContentReference Save(IContent content, SaveAction action) => Save(content, action, AccessLevel.Edit);

        /// <summary>
        /// The access argument is never checked here. Optimizely's repository checks it against the
        /// current user, and only NoAccess skips that check. Only the after-events at the end are
        /// raised, with none of the cancellable Creating, Saving or Publishing events that
        /// Optimizely's IContentEvents offers.
        /// </summary>
        public ContentReference Save(IContent content, SaveAction action, AccessLevel access)
        {
            var item = (ContentBase)((ContentBase)content).CreateWritableClone();
            var publish = (action & (SaveAction)0xF) == SaveAction.Publish;
            var created = false;
            lock (_gate)
            {
                if (ContentReference.IsNullOrEmpty(item.ContentLink) || !_nodes.TryGetValue(item.ContentLink.ID, out var node))
                {
                    node = new Node
                    {
                        Id = ContentReference.IsNullOrEmpty(item.ContentLink) ? _nextId++ : item.ContentLink.ID,
                        Guid = item.ContentGuid == Guid.Empty ? Guid.NewGuid() : item.ContentGuid,
                        ParentId = item.ParentLink?.ID ?? 0,
                        MasterLanguage = item.Language.Name
                    };
                    _nodes[node.Id] = node;
                    _nextId = Math.Max(_nextId, node.Id + 1);
                    created = true;
                }

                item.ContentGuid = node.Guid;
                item.ParentLink = new ContentReference(node.ParentId);
                item.ContentTypeID = Load(item.GetType()).ID;
                item.MasterLanguage = new CultureInfo(node.MasterLanguage);
                item.Saved = item.Changed = DateTime.UtcNow;

                // A save onto a draft of the same language replaces that draft; anything else is a new version.
                var draft = item.ContentLink.WorkID > 0
                    ? node.Versions.FirstOrDefault(v => v.ContentLink.WorkID == item.ContentLink.WorkID && v.Status != VersionStatus.Published && v.Status != VersionStatus.PreviouslyPublished)
                    : null;
                if (draft is not null) node.Versions.Remove(draft);
                item.ContentLink = new ContentReference(node.Id, draft?.ContentLink.WorkID ?? _nextWorkId++);

                if (publish)
                {
                    foreach (var old in node.Versions.Where(v => v.Language.Name == item.Language.Name && v.Status == VersionStatus.Published))
                        old.Status = VersionStatus.PreviouslyPublished;
                    item.Status = VersionStatus.Published;
                    item.StartPublish ??= DateTime.UtcNow;
                }
                else
                {
                    item.Status = VersionStatus.CheckedOut;
                }
                node.Versions.Add(item);
            }

            var args = new ContentEventArgs(item);
            if (created) CreatedContent?.Invoke(this, args);
            SavedContent?.Invoke(this, args);
            if (publish) PublishedContent?.Invoke(this, args);
            return item.ContentLink;
        }

        public void Delete(ContentReference contentLink, bool forceDelete, AccessLevel access)
        {
            // Only this one node is removed, and forceDelete and access are ignored. Its
            // descendants therefore keep a ParentId that no longer resolves, while Optimizely's
            // Delete removes the whole subtree and raises delete events.
            lock (_gate) _nodes.Remove(contentLink.ID);
        }

        // Versions

        private IEnumerable<ContentVersion> Versions(ContentReference contentLink, Func<ContentBase, bool> filter)
        {
            lock (_gate)
            {
                if (!_nodes.TryGetValue(contentLink.ID, out var node)) return Array.Empty<ContentVersion>();
                return node.Versions.Where(filter).Select(v => new ContentVersion
                {
                    ContentLink = v.ContentLink,
                    LanguageBranch = v.Language.Name,
                    IsMasterLanguageBranch = v.Language.Name == node.MasterLanguage,
                    Status = v.Status,
                    Saved = v.Saved,
                    Name = v.Name
                }).ToList();
            }
        }

        public IEnumerable<ContentVersion> List(ContentReference contentLink) => Versions(contentLink, _ => true);
        public IEnumerable<ContentVersion> List(ContentReference contentLink, string language) => Versions(contentLink, v => v.Language.Name == language);
        public ContentVersion Load(ContentReference contentLink) =>
            Versions(contentLink, v => contentLink.WorkID == 0 ? v.Status == VersionStatus.Published : v.ContentLink.WorkID == contentLink.WorkID).LastOrDefault();
        public ContentVersion LoadPublished(ContentReference contentLink, string language) =>
            List(contentLink, language).LastOrDefault(v => v.Status == VersionStatus.Published);
        public ContentVersion LoadCommonDraft(ContentReference contentLink, string language)
        {
            var versions = List(contentLink, language).ToList();
            // This picks the newest CheckedOut or CheckedIn version, or else the published one.
            // Optimizely instead returns the version it flags as the common draft, which can also
            // have another status such as AwaitingApproval or Rejected.
            return versions.LastOrDefault(v => v.Status is VersionStatus.CheckedOut or VersionStatus.CheckedIn) ?? versions.LastOrDefault(v => v.Status == VersionStatus.Published);
        }
    }
}
