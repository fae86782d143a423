/*
 * Renders the SEO manager admin page for an AdministrationViewModel inside the shared admin
 * layout. The page has scope filters for site, language, subtree and page type, a results table,
 * and a per-page review area with draft inputs for title, description and keywords. When enabled,
 * it also has a WCAG 2.2 AA checker tab. ExecuteAsync writes the markup top to bottom in one pass,
 * and most elements start empty, hidden or disabled, with ids and data attributes for the
 * seo-manager.js module loaded at the end. EnableAIForSeoManager and EnableWcagChecker decide
 * which controls, labels, ARIA attributes and the AI dialog are emitted. Tag-helper elements share
 * one execution context that must be opened and closed in Begin/End pairs.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using EPiServer.Logging;
    using EPiServer.Shell;
    using EPiServer.Web;
    using System.Web;
    using EPiServer.Web.Routing;
    using Talrinix.Optimizely.AIAssistant.Administration;
    using Talrinix.Optimizely.AIAssistant.Views;
    using System.Net.Http;
    using EPiServer.ApplicationModules.Plugins;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using EPiServer.Cms.Shell.UI.Controllers;
    using System.Dynamic;
    using System;
    using Microsoft.AspNetCore.Authorization;
    using System.Threading.Tasks;
    using EPiServer.Framework.Cache;
    using Microsoft.AspNetCore.Mvc;
    using EPiServer.Shell.Web.Mvc.Html;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Routing;
    using EPiServer.Security;
    using System.ComponentModel;
    using EPiServer.Web.Mvc.Html;
    using EPiServer.Shell.Web.TagHelpers;
    using EPiServer.DataAnnotations;
    using Microsoft.Extensions.Configuration;
    #nullable restore
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    #nullable disable
    #nullable restore
    /// <summary>
    /// Ties this page class to its view path, so the view engine can locate it by that identifier.
    /// CreateNewOnMetadataUpdate makes hot reload create a new type on change instead of patching
    /// this one in place.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Talrinix_Optimizely_AIAssistant_Administration_SeoManager : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<Talrinix.Optimizely.AIAssistant.Administration.AdministrationViewModel>
    #nullable disable
    {
        /// <summary>
        /// These attribute objects are static, so they are built once and shared by every render.
        /// The empty value attribute is given to the three placeholder options, so while a
        /// placeholder is the chosen option the select's value is an empty string.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("value", "", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Used by the close form in the AI-disabled dialog. In a browser, submitting a form whose
        /// method is dialog closes the enclosing dialog element instead of sending a request.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("method", "dialog", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// type="module" makes the browser treat the page script as an ES module, which is deferred
        /// and runs only after the document has been parsed.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_2 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "module", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// A single context slot reused by every tag-helper element. Begin puts the new element's
        /// context here, and End puts the enclosing one back, so each Begin must be matched by an
        /// End before the next element opens.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Receives the src text captured between BeginWriteTagHelperAttribute and
        /// EndWriteTagHelperAttribute for the page script element.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// One runner serves all elements. RunAsync calls every helper attached to the given
        /// context so each can shape that element's output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// The scope manager is created on first use and bound to this page's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope. That binding lets an element's
        /// child content be rendered into its own buffer rather than straight into the page output.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// CreateTagHelper makes a fresh instance for each element, so these fields only hold the
        /// helper that is currently being configured. They keep nothing between elements.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Renders the whole page: it sets the layout and title, derives aiDisabled and the field
        /// table, then streams markup. Write HTML-encodes model values while WriteLiteral emits
        /// markup unchanged, so characters such as &lt; in Title or Subtitle appear as text rather
        /// than tags.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            // The layout receives this page's output as its body after ExecuteAsync finishes.
            Layout = "~/Views/Shared/Layouts/_LayoutAdminPage.cshtml";
            // The model title gets a fixed prefix. For example, a Title of "SEO manager" gives "AI
            // Assistant - SEO manager" in ViewData["Title"].
            ViewData["Title"] = "AI Assistant - " + Model.Title;
            // Inverse of EnableAIForSeoManager. When true, the AI buttons get
            // aria-haspopup="dialog" and "AI is Disabled" labels, and the dialog is rendered. The
            // field table after it drives the review loop: each entry is a property name, a
            // display label and a row count, where 0 means a single-line input and any other value
            // is the row count of a textarea.
            bool aiDisabled = !Model.EnableAIForSeoManager;
            (string PropertyName, string PropertyDisplayName, int Rows)[] seoFields =
            [
                ("title", "SEO title", 0), ("description", "SEO description", 4), ("keywords", "SEO keywords", 3)
            ];
            // Static header markup. The magnifier SVG is aria-hidden, so assistive technology
            // reads only the title text, and lang="en" marks the whole region as English.
            WriteLiteral("\r\n<div class=\"epi-contentArea seo-manager\" lang=\"en\">\r\n    <div class=\"epi-contentGroup\">\r\n        <div class=\"epi-groupHeader assistants-toolbar\">\r\n            <h1 class=\"epi-h2 assistants-title\">\r\n                <span class=\"title-icon title-icon--statistics\" aria-hidden=\"true\">\r\n                    <svg width=\"20\" height=\"20\" viewBox=\"0 0 24 24\" fill=\"none\" stroke=\"currentColor\" stroke-width=\"2\" stroke-linecap=\"round\" stroke-linejoin=\"round\">\r\n                        <circle cx=\"11\" cy=\"11\" r=\"8\"></circle>\r\n                        <line x1=\"21\" y1=\"21\" x2=\"16.65\" y2=\"16.65\"></line>\r\n                    </svg>\r\n                </span>\r\n                ");
            // Title is HTML-encoded into the heading.
            Write(Model.Title);
            WriteLiteral("\r\n            </h1>\r\n        </div>\r\n\r\n        <div class=\"epi-content\">\r\n            <p class=\"subtitle\">");
            Write(Model.Subtitle);
            // The site select starts with a single placeholder option and no real sites.
            WriteLiteral("</p>\r\n\r\n            <div class=\"seo-manager-panel\">\r\n                <div class=\"seo-manager-grid\">\r\n                    <label>\r\n                        <span>Site</span>\r\n                        <select id=\"seo-filter-site\" class=\"form-control\">\r\n                            ");
            // Opens an option element whose child content is the placeholder text. The long third
            // argument identifies this element to the tag-helper runtime, and each element below
            // has its own.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "58099c1b40a4aae81f5347f8b6e9ddb22a68b0bbad1e71fa7820115204fb3fb47318", async() => {
                WriteLiteral("Loading sites...");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            // The helper's Value is set from the static empty attribute. AddTagHelperAttribute
            // also keeps that attribute in the element's output attribute list.
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If no helper replaced the element's content, SetOutputContentAsync runs the child
            // delegate, so "Loading sites..." becomes the option text before Write emits the whole
            // element.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes this element's scope and restores the enclosing context. This must happen
            // before the next Begin, or the contexts would nest wrongly.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // The language select gets the same single-placeholder pattern, with "Select site
            // first" as its text.
            WriteLiteral("\r\n                        </select>\r\n                    </label>\r\n                    <label>\r\n                        <span>Language</span>\r\n                        <select id=\"seo-filter-language\" class=\"form-control\">\r\n                            ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "58099c1b40a4aae81f5347f8b6e9ddb22a68b0bbad1e71fa7820115204fb3fb48774", async() => {
                WriteLiteral("Select site first");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // The subtree picker is a button with a popup rather than a select. It starts disabled
            // and reads "Select site first", with aria-expanded false. aria-labelledby joins the
            // label and the current value, so both are announced together. The hidden menu holds a
            // search combobox, an empty listbox and a hidden "No matching pages" status.
            WriteLiteral("\r\n                        </select>\r\n                    </label>\r\n                    <div class=\"seo-subtree-picker\" id=\"seo-subtree-picker\">\r\n                        <label for=\"seo-filter-subtree\" id=\"seo-subtree-label\">Subtree</label>\r\n                        <button type=\"button\" id=\"seo-filter-subtree\" class=\"form-control seo-subtree-trigger\"\r\n                                aria-expanded=\"false\" aria-controls=\"seo-subtree-menu\" aria-labelledby=\"seo-subtree-label seo-subtree-value\" disabled>\r\n                            <span id=\"seo-subtree-value\">Select site first</span>\r\n                        </button>\r\n                        <div id=\"seo-subtree-menu\" class=\"seo-subtree-menu\" hidden>\r\n                            <input type=\"search\" id=\"seo-subtree-search\" class=\"form-control\" role=\"combobox\"\r\n                                   aria-label=\"Search subtree\" aria-controls=\"seo-subtree-options\" aria-expanded=\"false\"\r\n                                   aria-autocomplete=\"list\" autocomplete=\"off\" plac");
            // Markup carries on from the previous call, and both calls append to the same output,
            // so a word split between them renders whole. The page type select follows with its
            // own placeholder.
            WriteLiteral("eholder=\"Search pages…\" />\r\n                            <ul id=\"seo-subtree-options\" class=\"seo-subtree-options\" role=\"listbox\" aria-label=\"Subtree pages\" tabindex=\"-1\"></ul>\r\n                            <p id=\"seo-subtree-empty\" class=\"seo-manager-muted seo-subtree-empty\" role=\"status\" hidden>No matching pages</p>\r\n                        </div>\r\n                    </div>\r\n                    <label>\r\n                        <span>Page type</span>\r\n                        <select id=\"seo-filter-page-type\" class=\"form-control\">\r\n                            ");
            // The page type placeholder follows the same Begin, run, write, End sequence as the
            // other options.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("option", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "58099c1b40a4aae81f5347f8b6e9ddb22a68b0bbad1e71fa7820115204fb3fb411651", async() => {
                WriteLiteral("Loading page types...");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.OptionTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_OptionTagHelper.Value = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Both scope buttons start disabled. Find pages also carries aria-busy and the text
            // "Loading filters…". The empty-state section is the only one not marked hidden, so it
            // is what shows first, while the results and review sections wait hidden.
            WriteLiteral("\r\n                        </select>\r\n                    </label>\r\n                    <div class=\"seo-scope-actions\">\r\n                        <button type=\"button\" class=\"btn-primary seo-manager-find seo-busy-button\" id=\"seo-view-page\" disabled>View page</button>\r\n                        <button type=\"button\" class=\"btn-secondary seo-manager-find seo-busy-button\" id=\"seo-find-pages\" aria-busy=\"true\" disabled>Loading filters…</button>\r\n                    </div>\r\n                </div>\r\n                <p id=\"seo-view-page-error\" class=\"seo-review-message--error\" role=\"alert\" hidden></p>\r\n            </div>\r\n\r\n            <section id=\"seo-empty-state\" class=\"seo-manager-state\">\r\n                <h2>Choose your scope to get started</h2>\r\n                <p>Select a page in Subtree and click <strong>View page</strong> to review it. Use <strong>Find pages</strong> to scan that subtree with the selected page type filter.</p>\r\n            </section>\r\n\r\n            <section id=\"seo-results-state\" class=\"seo-manage");
            // The results header starts at "0 pages found". Its subtitle is a status live region,
            // so changes to its text are announced politely.
            WriteLiteral("r-state\" hidden>\r\n                <div class=\"seo-manager-result-header\">\r\n                    <div>\r\n                        <h2 id=\"seo-results-title\">0 pages found</h2>\r\n                        <p id=\"seo-results-subtitle\" class=\"seo-manager-muted\" role=\"status\">Search complete</p>\r\n                    </div>\r\n                    <div class=\"seo-results-controls\">\r\n");
#nullable restore
#line 143 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                         // The accessibility list controls are emitted only when EnableWcagChecker
                         // is true: a disabled run button, a progress status and a hidden stop
                         // button. When the flag is false, none of these ids exist in the page.
                         if (Model.EnableWcagChecker)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral("                            <button type=\"button\" class=\"btn-secondary seo-busy-button\" id=\"seo-wcag-list-run\" disabled>\r\n                                Check Accessibility <span class=\"seo-beta-badge\">Beta</span>\r\n                            </button>\r\n                            <span id=\"seo-wcag-list-progress\" role=\"status\"></span>\r\n                            <button type=\"button\" class=\"btn-secondary\" id=\"seo-wcag-list-stop\" hidden>Stop accessibility check</button>\r\n");
#nullable restore
#line 149 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                        }

#line default
#line hidden
#nullable disable
            // The warning paragraph sits in an atomic status region, so its whole text is read
            // when it is revealed. The figure of 100 appears only as wording here. The issues-only
            // checkbox and the hidden Stop scan button share the header controls.
            WriteLiteral("                        <label id=\"seo-issues-only-label\"><input type=\"checkbox\" id=\"seo-issues-only\" /> Show only pages with issues</label>\r\n                        <button type=\"button\" class=\"btn-secondary\" id=\"seo-stop-scan\" hidden>Stop scan</button>\r\n                    </div>\r\n                </div>\r\n\r\n                <div role=\"status\" aria-atomic=\"true\">\r\n                    <p id=\"seo-large-selection-warning\" class=\"seo-large-selection-warning\" hidden>\r\n                        <strong>More than 100 pages found.</strong> We recommend working with a smaller selection.\r\n                        Large selections take longer to load and process and may cause your browser to freeze.\r\n                        Choose a smaller subtree or filter by page type, then select Find pages again.\r\n                    </p>\r\n                </div>\r\n\r\n                <section id=\"seo-scan-configuration\" class=\"seo-scan-configuration\" aria-labelledby=\"seo-scan-configuration-title\" hidden>\r\n                    <h3 id=\"seo-s");
            // The help text and code sample are written as fixed text inside pre and code, so the
            // attribute example shows exactly as typed, with its line breaks kept.
            WriteLiteral("can-configuration-title\">SEO field configuration missing</h3>\r\n                    <p>Pages without properties marked with <code>[SeoField]</code> were skipped. Add the attributes to your existing readable and writable <code>string</code> properties on the page type or its shared base class.</p>\r\n                    <pre><code>[SeoField(SeoFieldType.Title)]\r\npublic virtual string MetaTitle { get; set; }\r\n\r\n[SeoField(SeoFieldType.Description)]\r\npublic virtual string MetaDescription { get; set; }</code></pre>\r\n                    <p>Rebuild the site and run <strong>Find pages</strong> again.</p>\r\n                </section>\r\n\r\n                <div class=\"seo-manager-progress\" id=\"seo-review-progress\" hidden>\r\n                    <div class=\"seo-manager-progress-header\">\r\n                        <h3 id=\"seo-review-progress-title\">Review status</h3>\r\n                        <span id=\"seo-review-progress-percent\"></span>\r\n                    </div>\r\n                    <div class=\"seo-manager-progress-track\" aria-h");
            // The coloured bar segments are aria-hidden, so assistive technology gets the counts
            // only from the legend items. The error legend item starts hidden.
            WriteLiteral("idden=\"true\">\r\n                        <div class=\"seo-manager-status--approved\" id=\"seo-progress-approved\"></div>\r\n                        <div class=\"seo-manager-status--pending\" id=\"seo-progress-pending\"></div>\r\n                        <div class=\"seo-manager-status--error\" id=\"seo-progress-error\"></div>\r\n                    </div>\r\n                    <ul class=\"seo-manager-progress-legend\" aria-labelledby=\"seo-review-progress-title\">\r\n                        <li><span class=\"seo-manager-status-dot seo-manager-status--approved\" aria-hidden=\"true\"></span><span id=\"seo-count-approved\"></span></li>\r\n                        <li><span class=\"seo-manager-status-dot seo-manager-status--pending\" aria-hidden=\"true\"></span><span id=\"seo-count-pending\"></span></li>\r\n                        <li id=\"seo-progress-error-label\" hidden><span class=\"seo-manager-status-dot seo-manager-status--error\" aria-hidden=\"true\"></span><span id=\"seo-count-error\"></span></li>\r\n                    </ul>\r\n                </div>\r\n\r\n      ");
            // The results table sits in a region with tabindex 0, so keyboard users can focus and
            // scroll it. The table body starts empty, and the pagination nav starts hidden.
            WriteLiteral(@"          <p id=""seo-results-review-error"" role=""alert"" hidden></p>
                <div class=""seo-results-frame"" id=""seo-results-frame"" role=""region"" aria-labelledby=""seo-results-title"" tabindex=""0"">
                    <table class=""assistants-table seo-results-table"" aria-label=""Page search results"">
                        <thead>
                            <tr>
                                <th scope=""col"">Page preview</th>
                                <th scope=""col"">Page</th>
                                <th scope=""col"">Result</th>
                                <th scope=""col"">Approval</th>
                                <th scope=""col"">Action</th>
                            </tr>
                        </thead>
                        <tbody id=""seo-results-body""></tbody>
                    </table>
                </div>
                <nav id=""seo-results-pagination"" class=""seo-results-pagination"" aria-label=""Result pages"" hidden>
                    <span id=""seo-re");
            // The review heading has tabindex -1, so it can receive focus programmatically but is
            // skipped when tabbing. The breadcrumb is an ordered list inside a labelled nav.
            WriteLiteral(@"sults-range"" role=""status"" aria-atomic=""true""></span>
                    <button type=""button"" class=""btn-secondary"" id=""seo-results-previous"">Previous</button>
                    <button type=""button"" class=""btn-secondary"" id=""seo-results-next"">Next</button>
                </nav>
            </section>

            <section id=""seo-review-state"" class=""seo-manager-state"" hidden>
                <button type=""button"" class=""seo-back-link"" id=""seo-back-to-results""><span aria-hidden=""true"">←</span> <span id=""seo-back-label"">Back to results</span></button>
                <div class=""seo-review-header"">
                    <div>
                        <h2 id=""seo-review-page-name"" tabindex=""-1""></h2>
                        <div class=""seo-review-location"">
                            <nav class=""seo-review-breadcrumb-nav"" aria-label=""Breadcrumb"">
                                <ol id=""seo-review-breadcrumb"" class=""seo-review-breadcrumb""></ol>
                            </nav>
              ");
            // The language label and the Previous/Next review controls are grouped under "Review
            // navigation". The position text between the buttons starts empty.
            WriteLiteral(@"              <span id=""seo-review-language"" class=""seo-review-language""></span>
                        </div>
                    </div>
                    <div class=""seo-review-nav"" id=""seo-review-nav"" role=""group"" aria-label=""Review navigation"">
                        <button type=""button"" class=""btn-secondary"" id=""seo-review-previous""><span aria-hidden=""true"">←</span> Previous</button>
                        <span id=""seo-review-position"" class=""seo-manager-muted""></span>
                        <button type=""button"" class=""btn-secondary"" id=""seo-review-next"">Next <span aria-hidden=""true"">→</span></button>
                    </div>
                </div>

                <div class=""seo-manager-review-layout"">
                    <div class=""seo-manager-preview"">
                        <div class=""seo-preview-toolbar"">
                            <span class=""seo-preview-address"" id=""seo-review-page-path""></span>
                            <button type=""button"" id=""seo-review-reload-");
            // The reload button starts hidden and disabled. The external preview link opens a new
            // tab with noopener noreferrer. The preview iframe has no src yet, and "Open in CMS"
            // starts with href "#".
            WriteLiteral(@"preview"" class=""seo-preview-external seo-preview-reload"" aria-label=""Reload page preview"" title=""Reload page preview"" hidden disabled><span aria-hidden=""true"">↻</span></button>
                            <span id=""seo-review-publication"" class=""seo-preview-publication"" role=""status""></span>
                            <a id=""seo-review-open-preview"" class=""seo-preview-external"" target=""_blank"" rel=""noopener noreferrer"" aria-label=""Open preview in a new tab"" title=""Open preview in a new tab"" hidden><span aria-hidden=""true"">↗</span></a>
                        </div>
                        <iframe id=""seo-review-preview"" title=""Page preview""></iframe>
                        <div class=""seo-preview-footer"">
                            <a id=""seo-review-open-cms"" class=""seo-manager-link-button"" href=""#"" target=""_blank"" rel=""noopener noreferrer""><span aria-hidden=""true"">↗</span> Open in CMS</a>
                        </div>
                    </div>
                    <div class=""seo-manager-form"">
");
#nullable restore
#line 268 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                         // The tab strip exists only with the WCAG checker. The metadata tab
                         // starts selected, and the WCAG tab has tabindex -1, so Tab enters the
                         // tablist on the selected tab only.
                         if (Model.EnableWcagChecker)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                            <div class=""seo-review-tabs"" role=""tablist"" aria-label=""Review tools"">
                                <button type=""button"" id=""seo-metadata-tab"" role=""tab"" aria-controls=""seo-metadata-panel"" aria-selected=""true"">
                                    SEO metadata <span id=""seo-metadata-issue-count"" class=""seo-review-issue-count"" aria-hidden=""true"" hidden></span>
                                </button>
                                <button type=""button"" id=""seo-wcag-tab"" role=""tab"" aria-controls=""seo-wcag-panel"" aria-selected=""false"" tabindex=""-1"">
                                    WCAG Checker <span id=""seo-wcag-issue-count"" class=""seo-review-issue-count"" aria-hidden=""true"" hidden></span>
                                </button>
                            </div>
");
#nullable restore
#line 279 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                        }

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <section id=\"seo-metadata-panel\"");
            // Conditional attribute: when its single value is null, the whole attribute is left
            // out, leading whitespace included. Without the WCAG checker the section gets no role,
            // so there is no tabpanel without a matching tab.
            BeginWriteAttribute("role", "\r\n                                 role=\"", 13758, "\"", 13845, 1);
#nullable restore
#line 281 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 13799, Model.EnableWcagChecker ? "tabpanel" : null, 13799, 46, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("aria-labelledby", "\r\n                                 aria-labelledby=\"", 13846, "\"", 13968, 1);
#nullable restore
#line 282 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// aria-labelledby is always written. It points to the metadata tab when tabs exist, otherwise to
// the h3 heading, and each target id is rendered in its own case.
WriteAttributeValue("", 13898, Model.EnableWcagChecker ? "seo-metadata-tab" : "seo-metadata-title", 13898, 70, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("tabindex", "\r\n                                 tabindex=\"", 13969, "\"", 14053, 1);
#nullable restore
#line 283 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// tabindex="0" is added only when the section acts as a tabpanel. Otherwise the null value drops
// the attribute.
WriteAttributeValue("", 14014, Model.EnableWcagChecker ? "0" : null, 14014, 39, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\r\n                            <div class=\"seo-metadata-header\">\r\n                                <div class=\"seo-metadata-heading\">\r\n                                    <h3 id=\"seo-metadata-title\">\r\n                                        SEO metadata\r\n");
#nullable restore
#line 287 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                         // Without tabs, the issue-count span goes inside the
                                         // heading. With tabs, the same id sits on the tab button
                                         // instead, so exactly one element carries
                                         // seo-metadata-issue-count in either case.
                                         if (!Model.EnableWcagChecker)
                                        {

#line default
#line hidden
#nullable disable
            WriteLiteral("                                            <span id=\"seo-metadata-issue-count\" class=\"seo-review-issue-count\" aria-hidden=\"true\" hidden></span>\r\n");
#nullable restore
#line 289 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                        }

#line default
#line hidden
#nullable disable
            // The unsaved-changes note is a status region that starts hidden.
            WriteLiteral("                                    </h3>\r\n                                    <span id=\"seo-unsaved-changes\" class=\"seo-unsaved-changes\" role=\"status\" hidden>Unsaved changes</span>\r\n                                </div>\r\n                                <button type=\"button\" class=\"btn-primary seo-busy-button\" id=\"seo-analyse\"");
            BeginWriteAttribute("disabled", "\r\n                                        disabled=\"", 14941, "\"", 15007, 1);
#nullable restore
#line 292 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// Boolean attribute rule: a single true value writes disabled="disabled", and false omits the
// attribute. With AI enabled, aiDisabled is false, so the expression is true and the Analyse
// button renders disabled. With AI disabled, it renders enabled and carries
// aria-haspopup="dialog".
WriteAttributeValue("", 14993, !aiDisabled, 14993, 14, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("aria-haspopup", " aria-haspopup=\"", 15008, "\"", 15055, 1);
#nullable restore
#line 292 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// aria-haspopup="dialog" is written only when AI is disabled. Otherwise the null value drops the
// attribute.
WriteAttributeValue("", 15024, aiDisabled ? "dialog" : null, 15024, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 292 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                                                                                                                          // The button text is chosen by the same flag: "AI is
                                                                                                                                                          // Disabled" or "Analyse and suggest".
                                                                                                                                                          Write(aiDisabled ? "AI is Disabled" : "Analyse and suggest");

#line default
#line hidden
#nullable disable
            // The alert and status wrappers stay rendered while the license and limitations
            // notices inside them start hidden. Text revealed inside a live region is announced
            // without moving focus.
            WriteLiteral(@"</button>
                            </div>
                            <p id=""seo-suggestion-message"" class=""seo-suggestion-message"" role=""status"" hidden></p>
                            <div role=""alert"">
                                <div id=""seo-license-notice"" class=""seo-suggestion-notice seo-suggestion-notice--license"" hidden>
                                    <div id=""seo-license-content"" class=""seo-license-content""></div>
                                </div>
                            </div>
                            <div role=""status"">
                                <div id=""seo-limitations-notice"" class=""seo-suggestion-notice seo-suggestion-notice--limitations"" hidden>
                                    <div id=""seo-limitations-content"" class=""seo-limitations-content""></div>
                                </div>
                            </div>
                            <p id=""seo-no-fields"" class=""seo-suggestion-message seo-manager-muted"" hidden>No SEO fields are confi");
            // The "No SEO fields" message starts hidden. The three field blocks follow it.
            WriteLiteral("gured for this page.</p>\r\n");
#nullable restore
#line 314 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                             // Loops over the field table in order: title, description, keywords.
                             // Each block starts hidden, with data-seo-field holding the property
                             // name and data-seo-label the display name.
                             foreach ((string PropertyName, string PropertyDisplayName, int Rows) field in seoFields)
                            {
                                // Ids are derived from the property name. For example,
                                // "description" gives "seo-review-description" and
                                // "seo-review-description-applied". Property names must be
                                // distinct to keep these ids unique.
                                string inputId = $"seo-review-{field.PropertyName}";
                                string appliedMessageId = $"{inputId}-applied";

#line default
#line hidden
#nullable disable
            WriteLiteral("                                <div class=\"seo-metadata-field\" data-seo-field=\"");
#nullable restore
#line 318 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                                         // The property name is HTML-encoded into
                                                                         // data-seo-field.
                                                                         Write(field.PropertyName);

#line default
#line hidden
#nullable disable
            WriteLiteral("\" data-seo-label=\"");
#nullable restore
#line 318 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                                                                              Write(field.PropertyDisplayName);

#line default
#line hidden
#nullable disable
            WriteLiteral("\" hidden>\r\n                                    <h4>");
#nullable restore
#line 319 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                   // The display name is used as the block heading, for example
                                   // "SEO title".
                                   Write(field.PropertyDisplayName);

#line default
#line hidden
#nullable disable
            WriteLiteral("</h4>\r\n                                    <div class=\"seo-current-value\">\r\n                                        <span class=\"seo-manager-muted\">Current value</span>\r\n                                        <span data-seo-current></span>\r\n                                    </div>\r\n                                    <div class=\"seo-draft-label\">\r\n                                        <label");
            BeginWriteAttribute("for", " for=\"", 16990, "\"", 17004, 1);
#nullable restore
#line 325 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// The label's for attribute uses the same inputId, which ties the visible "Draft value" label to
// the control rendered below.
WriteAttributeValue("", 16996, inputId, 16996, 8, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">Draft value</label>\r\n                                        <small class=\"seo-manager-muted\" data-seo-length hidden></small>\r\n                                    </div>\r\n");
#nullable restore
#line 328 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                     // Rows of 0 selects a single-line text input, which in the
                                     // table is only the title. Description gets a 4-row textarea
                                     // and keywords a 3-row one.
                                     if (field.Rows == 0)
                                    {

#line default
#line hidden
#nullable disable
            WriteLiteral("                                        <input type=\"text\"");
            BeginWriteAttribute("id", " id=\"", 17333, "\"", 17346, 1);
#nullable restore
#line 330 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 17338, inputId, 17338, 8, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"form-control\"");
            // The final argument 4 is the number of value parts that follow: "Draft", "value" and
            // "for", each written with a leading space after the first, then the display name.
            BeginWriteAttribute("aria-label", " aria-label=\"", 17368, "\"", 17409, 4);
            WriteAttributeValue("", 17381, "Draft", 17381, 5, true);
            WriteAttributeValue(" ", 17386, "value", 17387, 6, true);
            WriteAttributeValue(" ", 17392, "for", 17393, 4, true);
#nullable restore
#line 330 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// The last part completes the accessible name. For "SEO title" the full aria-label reads "Draft
// value for SEO title".
WriteAttributeValue(" ", 17396, field.PropertyDisplayName, 17397, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("aria-describedby", " aria-describedby=\"", 17410, "\"", 17446, 1);
#nullable restore
#line 330 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// aria-describedby points to the applied note rendered after the control, so any note text is read
// as the input's description.
WriteAttributeValue("", 17429, appliedMessageId, 17429, 17, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n");
#nullable restore
#line 331 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                    }
                                    else
                                    {

#line default
#line hidden
#nullable disable
            WriteLiteral("                                        <textarea");
            BeginWriteAttribute("id", " id=\"", 17621, "\"", 17634, 1);
#nullable restore
#line 334 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 17626, inputId, 17626, 8, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"form-control\"");
            BeginWriteAttribute("rows", " rows=\"", 17656, "\"", 17674, 1);
#nullable restore
#line 334 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// The row count is written as the textarea's rows attribute: 4 for description and 3 for keywords.
WriteAttributeValue("", 17663, field.Rows, 17663, 11, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("aria-label", " aria-label=\"", 17675, "\"", 17716, 4);
            WriteAttributeValue("", 17688, "Draft", 17688, 5, true);
            WriteAttributeValue(" ", 17693, "value", 17694, 6, true);
            WriteAttributeValue(" ", 17699, "for", 17700, 4, true);
#nullable restore
#line 334 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// The textarea's aria-label is built the same way, so keywords gives "Draft value for SEO
// keywords".
WriteAttributeValue(" ", 17703, field.PropertyDisplayName, 17704, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("aria-describedby", " aria-describedby=\"", 17717, "\"", 17753, 1);
#nullable restore
#line 334 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 17736, appliedMessageId, 17736, 17, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("></textarea>\r\n");
#nullable restore
#line 335 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                    }

#line default
#line hidden
#nullable disable
            WriteLiteral("                                    <small");
            BeginWriteAttribute("id", " id=\"", 17849, "\"", 17871, 1);
#nullable restore
#line 336 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// The note's id equals the aria-describedby value on its control. Changing one id format without
// the other breaks that link.
WriteAttributeValue("", 17854, appliedMessageId, 17854, 17, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"seo-suggestion-applied-note\" data-seo-applied hidden></small>\r\n                                    <button type=\"button\" class=\"btn-secondary seo-regenerate seo-busy-button\" data-seo-generate");
            BeginWriteAttribute("aria-haspopup", "\r\n                                            aria-haspopup=\"", 18071, "\"", 18163, 1);
#nullable restore
#line 337 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// Per-field Generate button. aria-haspopup="dialog" appears only when AI is disabled, matching the
// Analyse button.
WriteAttributeValue("", 18132, aiDisabled ? "dialog" : null, 18132, 31, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("aria-label", "\r\n                                            aria-label=\"", 18164, "\"", 18283, 1);
#nullable restore
#line 338 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
// aria-label is written only when AI is disabled. For "SEO description" it reads "AI is Disabled
// for SEO description", which makes the three buttons distinguishable. When AI is enabled the
// attribute is omitted, and the visible "Generate" text names each button.
WriteAttributeValue("", 18222, aiDisabled ? "AI is Disabled for " + field.PropertyDisplayName : null, 18222, 61, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 338 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                                                                                                                                                           // The visible text is the same for all three fields:
                                                                                                                                                                                           // "AI is Disabled" or "Generate".
                                                                                                                                                                                           Write(aiDisabled ? "AI is Disabled" : "Generate");

#line default
#line hidden
#nullable disable
            // The suggestion container holds a proposal part, with its value and a Use suggestion
            // button, and an AI comment part. All of these start hidden.
            WriteLiteral(@"</button>
                                    <div class=""seo-field-suggestion"" data-seo-suggestion hidden>
                                        <div class=""seo-suggestion-proposal"" data-seo-proposal hidden>
                                            <strong>Suggested value</strong>
                                            <p data-seo-value></p>
                                            <button type=""button"" class=""btn-secondary seo-use-suggestion"" data-seo-use hidden>Use suggestion</button>
                                        </div>
                                        <div class=""seo-suggestion-comment"" data-seo-comment hidden>
                                            <strong>AI comment</strong>
                                            <p data-seo-analysis></p>
                                        </div>
                                    </div>
                                </div>
");
#nullable restore
#line 351 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                            }

#line default
#line hidden
#nullable disable
            // Footer actions: Save draft starts disabled, Publish starts hidden and disabled, and
            // Mark as reviewed is enabled from the start.
            WriteLiteral(@"                            <div class=""seo-review-footer"">
                                <p id=""seo-review-message"" class=""seo-manager-muted"" role=""status""></p>
                                <div class=""seo-review-actions"">
                                    <button type=""button"" class=""btn-primary"" id=""seo-save-draft"" disabled>Save draft</button>
                                    <button type=""button"" class=""btn-secondary"" id=""seo-publish"" hidden disabled>Publish</button>
                                    <button type=""button"" class=""btn-secondary"" id=""seo-mark-reviewed"">Mark as reviewed</button>
                                </div>
                            </div>
                        </section>
");
#nullable restore
#line 367 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                         // The WCAG panel is emitted only with the checker enabled. It starts
                         // hidden and carries its settings and the axe script location as data
                         // attributes.
                         if (Model.EnableWcagChecker)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                            <section id=""seo-wcag-panel"" role=""tabpanel"" aria-labelledby=""seo-wcag-tab"" tabindex=""0""
                                     data-wcag-settings=""");
#nullable restore
#line 369 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                    // Write HTML-encodes the settings JSON, so its
                                                    // quotes become entities and the value stays inside
                                                    // the double-quoted attribute. Reading the attribute
                                                    // in the browser gives back the original JSON text.
                                                    Write(Model.WcagCheckerSettingsJson);

#line default
#line hidden
#nullable disable
            WriteLiteral("\"\r\n                                     data-axe-src=\"");
#nullable restore
#line 370 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                              // The axe script path is resolved against the
                                              // module's client resources with
                                              // Paths.ToClientResource.
                                              Write(Paths.ToClientResource("Talrinix.Optimizely.AIAssistant", "ClientResources/administration/axe.min.js"));

#line default
#line hidden
#nullable disable
#nullable restore
#line 370 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                                                                                                                               // The version query is written directly after the
                                                                                                                                                               // path, inside the same attribute, so the two form
                                                                                                                                                               // one URL.
                                                                                                                                                               Write(CacheVersionHelper.GetVersionQuery());

#line default
#line hidden
#nullable disable
            // Run check starts disabled, and the WCAG Mark as reviewed button starts hidden and
            // disabled. The status paragraph is atomic, so its icon and text are announced as one
            // message. The results container starts empty.
            WriteLiteral("\" hidden>\r\n                                <div class=\"seo-metadata-header\">\r\n                                    <h3 id=\"seo-wcag-heading\">WCAG 2.2 AA</h3>\r\n                                    <div class=\"seo-review-actions\">\r\n                                        <button type=\"button\" class=\"btn-primary seo-busy-button\" id=\"seo-wcag-run\" disabled>Run check</button>\r\n                                        <button type=\"button\" class=\"btn-secondary\" id=\"seo-wcag-mark-reviewed\" hidden disabled>Mark as reviewed</button>\r\n                                    </div>\r\n                                </div>\r\n                                <div class=\"seo-wcag-body\">\r\n                                    <p id=\"seo-wcag-scope\" class=\"seo-manager-muted\"></p>\r\n                                    <p id=\"seo-wcag-status\" class=\"seo-wcag-status\" role=\"status\" aria-atomic=\"true\">\r\n                                        <span id=\"seo-wcag-status-icon\" class=\"seo-wcag-status-icon\" aria-hidden=\"true\" hidden></span>\r\n     ");
            WriteLiteral(@"                                   <span id=""seo-wcag-status-text""></span>
                                    </p>
                                    <p id=""seo-wcag-action-status"" class=""seo-manager-muted"" role=""status""></p>
                                    <div id=""seo-wcag-results""></div>
                                </div>
                            </section>
");
#nullable restore
#line 384 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                        }

#line default
#line hidden
#nullable disable
            // The content fields table sits in a details element, which is collapsed by default.
            // The table body starts empty beside a "No fields loaded." placeholder.
            WriteLiteral("                    </div>\r\n                </div>\r\n\r\n                <details class=\"seo-content-fields\">\r\n                    <summary>Content fields</summary>\r\n                    <p id=\"seo-review-fields-empty\" class=\"seo-manager-muted\">No fields loaded.</p>\r\n                    <table class=\"epi-default assistants-table\" aria-label=\"Content fields\">\r\n                        <thead class=\"assistants-table-head\">\r\n                            <tr>\r\n                                <th scope=\"col\">Field</th>\r\n                                <th scope=\"col\">Value</th>\r\n                            </tr>\r\n                        </thead>\r\n                        <tbody id=\"seo-review-fields-body\"></tbody>\r\n                    </table>\r\n                </details>\r\n            </section>\r\n");
#nullable restore
#line 404 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
             // The explanatory dialog is rendered only when AI is disabled, the same case in which
             // the AI buttons carry aria-haspopup="dialog".
             if (aiDisabled)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <dialog id=\"seo-ai-disabled-dialog\" class=\"seo-ai-disabled-dialog\"\r\n                        aria-labelledby=\"seo-ai-disabled-title\" aria-describedby=\"seo-ai-disabled-description\">\r\n                    <h2 id=\"seo-ai-disabled-title\">");
#nullable restore
#line 407 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                             // A constant string passed through Write, so it is
                                             // HTML-encoded like model values.
                                             Write("AI is Disabled");

#line default
#line hidden
#nullable disable
            // The call-to-action link opens in a new tab, and its aria-label says so, since the
            // visible arrow is aria-hidden.
            WriteLiteral("</h2>\r\n                    <p id=\"seo-ai-disabled-description\">With AI Assistant, you can analyse your page content and generate suggestions for SEO titles, descriptions and keywords. Review and edit the suggestions before saving them.</p>\r\n                    <div class=\"seo-review-actions\">\r\n                        <a class=\"btn-primary seo-ai-cta\" href=\"https://product-site.example/?utm_source=seo_manager\" target=\"_blank\" rel=\"noopener\"\r\n                           aria-label=\"Explore AI Assistant (opens in a new tab)\">\r\n                            Explore AI Assistant <span aria-hidden=\"true\">↗</span>\r\n                        </a>\r\n                        ");
            // Opens the form element whose child content is the Close submit button. Because the
            // button has autofocus, a dialog opened modally puts focus on Close.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "58099c1b40a4aae81f5347f8b6e9ddb22a68b0bbad1e71fa7820115204fb3fb447506", async() => {
                WriteLiteral("\r\n                            <button type=\"submit\" class=\"btn-secondary\" autofocus>Close</button>\r\n                        ");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            // The end-of-form helper runs on the same element and writes anything queued for the
            // end of the form just before the closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The dialog method goes to the form helper and is also kept as an output attribute,
            // so the rendered form submits as a dialog close.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper.Method = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the actions wrapper and the dialog.
            WriteLiteral("\r\n                    </div>\r\n                </dialog>\r\n");
#nullable restore
#line 421 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
            }

#line default
#line hidden
#nullable disable
            // Closes the page wrappers. The stylesheets are placed after the content.
            WriteLiteral("        </div>\r\n    </div>\r\n</div>\r\n\r\n<link rel=\"stylesheet\"");
            // The final argument 2 means the href is built from two parts written back to back:
            // the resource path and the version query.
            BeginWriteAttribute("href", " href=\"", 24023, "\"", 24193, 2);
#nullable restore
#line 427 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 24030, Paths.ToClientResource("Talrinix.Optimizely.AIAssistant", "ClientResources/administration/administration.css"), 24030, 126, false);

#line default
#line hidden
#nullable disable
#nullable restore
#line 427 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 24156, CacheVersionHelper.GetVersionQuery(), 24156, 37, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n<link rel=\"stylesheet\"");
            // The second stylesheet uses the same two-part href, path then version query.
            BeginWriteAttribute("href", " href=\"", 24221, "\"", 24388, 2);
#nullable restore
#line 428 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 24228, Paths.ToClientResource("Talrinix.Optimizely.AIAssistant", "ClientResources/administration/seo-manager.css"), 24228, 123, false);

#line default
#line hidden
#nullable disable
#nullable restore
#line 428 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteAttributeValue("", 24351, CacheVersionHelper.GetVersionQuery(), 24351, 37, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The SignalR client ships with the add-on and is loaded as a classic script, which runs
            // as soon as it is parsed. The page module after it is deferred, so SignalR is already
            // loaded when that module runs.
            WriteLiteral(" />\r\n<script src=\"" + Paths.ToClientResource("Talrinix.Optimizely.AIAssistant", "ClientResources/administration/signalr.min.js") + "\"></script>\r\n");
            // Script element with no child content. The tag helper receives its type and src.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "58099c1b40a4aae81f5347f8b6e9ddb22a68b0bbad1e71fa7820115204fb3fb451525", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_2.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_2);
            // BeginWriteTagHelperAttribute redirects the next writes into a buffer instead of the
            // page. The two WriteLiteral calls append the module path and then the version query.
            BeginWriteTagHelperAttribute();
#nullable restore
#line 429 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
WriteLiteral(Paths.ToClientResource("Talrinix.Optimizely.AIAssistant", "ClientResources/administration/seo-manager.js"));

#line default
#line hidden
#nullable disable
#nullable restore
#line 429 "/src/Talrinix.Optimizely.AIAssistant/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml"
                                                                                                                  WriteLiteral(CacheVersionHelper.GetVersionQuery());

#line default
#line hidden
#nullable disable
            // EndWriteTagHelperAttribute returns the buffered text, which becomes the helper's Src
            // and the element's src attribute.
            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Src = __tagHelperStringValueBuffer;
            __tagHelperExecutionContext.AddTagHelperAttribute("src", __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Src, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Trailing whitespace after the last element.
            WriteLiteral("\r\n\r\n\r\n\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// RazorInject properties are assigned during view activation, before ExecuteAsync runs.
        /// Html is typed to the page's model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Talrinix.Optimizely.AIAssistant.Administration.AdministrationViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
