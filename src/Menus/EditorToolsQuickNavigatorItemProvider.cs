/*
 * Supplies the quick navigation menu with a single link to the editor tools page. The link appears
 * only when a current HTTP request exists and its user passes the "SEOManagerAccess" policy. It is
 * built from the request's path base and the protected module root path. Otherwise the method
 * returns an empty dictionary.
 */
using System.Collections.Generic;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Modules;
using EPiServer.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;

namespace Talrinix.Optimizely.AIAssistant.Menus
{
    /// <summary>
    /// Registers a Quick Navigator menu item (the "SEO &amp; accessibility" entry in the edit-mode
    /// profile flyout) that opens the Editor Tools app.
    /// </summary>
    [ServiceConfiguration(typeof(IQuickNavigatorItemProvider))]
    public sealed class EditorToolsQuickNavigatorItemProvider : IQuickNavigatorItemProvider
    {
        private readonly IHttpContextAccessor httpContextAccessor;
        private readonly IAuthorizationService authorizationService;
        private readonly ProtectedModuleOptions moduleOptions;

        // where this entry appears within the flyout menu (lower = higher up).
        public int SortOrder => 150;

        public EditorToolsQuickNavigatorItemProvider(
            IHttpContextAccessor httpContextAccessor,
            IAuthorizationService authorizationService,
            ProtectedModuleOptions moduleOptions)
        {
            this.httpContextAccessor = httpContextAccessor;
            this.authorizationService = authorizationService;
            this.moduleOptions = moduleOptions;
        }

        public IDictionary<string, QuickNavigatorMenuItem> GetMenuItems(ContentReference currentContent)
        {
            var menuItems = new Dictionary<string, QuickNavigatorMenuItem>();

            var httpContext = this.httpContextAccessor.HttpContext;
            // The interface method is synchronous, so it blocks on the async policy check. With no
            // request context, the menu gets no entry.
            if (httpContext is null
                || !this.authorizationService
                    .AuthorizeAsync(httpContext.User, AIAssistantPolicies.SeoManagerAccess)
                    .GetAwaiter().GetResult().Succeeded)
            {
                return menuItems;
            }

            // Trimming turns a root such as "~/EPiServer/" into "/EPiServer". With path base
            // "/cms", the URL becomes
            // "/cms/EPiServer/talrinix.optimizely.aiassistant/admin/editortools".
            var rootPath = this.moduleOptions.RootPath.TrimStart('~').TrimEnd('/');
            var url = $"{httpContext.Request.PathBase}{rootPath}/talrinix.optimizely.aiassistant/admin/editortools";

            // At most one entry is added, under a fixed key, with its label and the built URL.
            menuItems.Add(
                "Talrinix.AIAssistant.EditorTools",
                new QuickNavigatorMenuItem("SEO & accessibility", url, null, "true", null));
            return menuItems;
        }
    }
}
