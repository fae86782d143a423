/*
 * SEO manager page: wires the view's filters, results table, review area, AI suggestions and WCAG
 * checker to the add-on's SEO manager API (api/aiassistant/seo-manager) and its progress hub.
 */
const api = "/api/aiassistant/seo-manager";
const $ = id => document.getElementById(id);
const show = (element, visible) => { if (element) element.hidden = !visible; };
const fieldElements = [...document.querySelectorAll("[data-seo-field]")];
const wcagPanel = $("seo-wcag-panel");
const state = { options: null, hub: null, tree: [], subtree: null, jobId: null, poll: null, cursors: [0], next: null, rows: [], index: -1, page: null, stopList: false };

async function call(path, method = "GET", body) {
    const response = await fetch(api + path, {
        method,
        headers: body === undefined ? {} : { "Content-Type": "application/json" },
        body: body === undefined ? undefined : JSON.stringify(body)
    });
    const text = await response.text();
    let data = null;
    try { data = text ? JSON.parse(text) : null; } catch { data = text; }
    if (!response.ok) {
        throw new Error(data?.message || data?.title || (typeof data === "string" && data) || `Request failed (${response.status})`);
    }
    return data;
}

function element(tag, text, className) {
    const node = document.createElement(tag);
    if (text !== undefined) node.textContent = text;
    if (className) node.className = className;
    return node;
}

function setBusy(button, busy, label) {
    button.disabled = busy;
    button.setAttribute("aria-busy", String(busy));
    if (label) button.textContent = label;
}

function showState(name) {
    for (const id of ["seo-empty-state", "seo-results-state", "seo-review-state"]) show($(id), id === name);
}

const openIssues = row => (row.findings || []).filter(f => !f.ignored);

// ---- Filters ----

async function loadOptions() {
    try {
        state.options = await call("/options");
        const sites = $("seo-filter-site");
        sites.replaceChildren(...state.options.sites.map(site => new Option(site.name, site.id)));
        const pageTypes = $("seo-filter-page-type");
        pageTypes.replaceChildren(new Option("All page types", ""), ...state.options.pageTypes.map(type => new Option(type.name, type.id)));
        connectHub(state.options.signalRHubPath);
        await loadFilters();
    } catch (error) {
        showError($("seo-view-page-error"), error);
    }
    setBusy($("seo-find-pages"), false, "Find pages");
}

async function loadFilters() {
    const siteId = $("seo-filter-site").value;
    const language = $("seo-filter-language").value;
    const filters = await call(`/sites/${encodeURIComponent(siteId)}/filters${language ? "?language=" + encodeURIComponent(language) : ""}`);
    const languages = $("seo-filter-language");
    languages.replaceChildren(...filters.languages.map(l => new Option(l.name, l.id)));
    languages.value = filters.language;
    state.tree = [];
    const flatten = (items, depth) => items.forEach(item => { state.tree.push({ ...item, depth }); flatten(item.subpages || [], depth + 1); });
    flatten(filters.subtrees, 0);
    selectSubtree(state.tree[0] || null);
    renderSubtreeOptions("");
    $("seo-filter-subtree").disabled = state.tree.length === 0;
}

function selectSubtree(item) {
    state.subtree = item;
    $("seo-subtree-value").textContent = item ? item.name : "No pages";
    $("seo-view-page").disabled = !item;
    $("seo-find-pages").disabled = !item;
}

function renderSubtreeOptions(search) {
    const matches = state.tree.filter(item => item.name.toLowerCase().includes(search.toLowerCase()));
    $("seo-subtree-options").replaceChildren(...matches.map(item => {
        const option = element("li", "\u00a0\u00a0".repeat(item.depth) + item.name);
        option.setAttribute("role", "option");
        option.setAttribute("aria-selected", String(item === state.subtree));
        option.tabIndex = -1;
        option.addEventListener("click", () => { selectSubtree(item); toggleSubtreeMenu(false); });
        return option;
    }));
    show($("seo-subtree-empty"), matches.length === 0);
}

function toggleSubtreeMenu(open) {
    show($("seo-subtree-menu"), open);
    $("seo-filter-subtree").setAttribute("aria-expanded", String(open));
    $("seo-subtree-search").setAttribute("aria-expanded", String(open));
    if (open) {
        $("seo-subtree-search").value = "";
        renderSubtreeOptions("");
        $("seo-subtree-search").focus();
    }
}

// ---- Scan and results ----

function connectHub(path) {
    if (!window.signalR || !path) return;
    state.hub = new signalR.HubConnectionBuilder().withUrl(path).withAutomaticReconnect().build();
    state.hub.on("seoScanProgress", onProgress);
    state.hub.start().catch(() => { /* without the hub, findPages polls the job */ });
}

async function findPages() {
    if (state.jobId) await call(`/jobs/${state.jobId}/cancel`, "POST", {}).catch(() => {});
    const pageType = $("seo-filter-page-type").value;
    const scope = {
        siteId: $("seo-filter-site").value,
        language: $("seo-filter-language").value,
        rootContentId: state.subtree.id,
        pageTypeId: pageType ? Number(pageType) : null
    };
    setBusy($("seo-find-pages"), true);
    try {
        const job = await call("/scans", "POST", { requestId: crypto.randomUUID(), scope });
        state.jobId = job.jobId;
        state.rows = [];
        state.cursors = [0];
        $("seo-results-body").replaceChildren();
        showState("seo-results-state");
        show($("seo-stop-scan"), true);
        $("seo-results-subtitle").textContent = "Scan queued…";
        // One read catches a scan that ended before its id was known; polling only stands in for the hub.
        const poll = () => call(`/jobs/${job.jobId}`).then(onProgress).catch(() => {});
        poll();
        clearInterval(state.poll);
        if (state.hub?.state !== "Connected") state.poll = setInterval(poll, 2000);
    } catch (error) {
        showError($("seo-view-page-error"), error);
    } finally {
        setBusy($("seo-find-pages"), false);
    }
}

function onProgress(snapshot) {
    if (snapshot.jobId !== state.jobId) return;
    $("seo-results-title").textContent = `${snapshot.resultCount} pages found`;
    show($("seo-large-selection-warning"), snapshot.resultCount > 100);
    if (snapshot.status === "queued" || snapshot.status === "running") {
        $("seo-results-subtitle").textContent = `Scanning… ${snapshot.processed} of ${snapshot.total || "?"} pages checked`;
        return;
    }
    clearInterval(state.poll);
    state.poll = null;
    show($("seo-stop-scan"), false);
    $("seo-results-subtitle").textContent = {
        completed: "Search complete",
        cancelled: "Scan stopped",
        failed: "Scan failed: " + (snapshot.error || "unknown error")
    }[snapshot.status] || snapshot.status;
    if (state.rows.length === 0) loadResults(0);
}

async function loadResults(cursor) {
    const limit = state.options.pageSizes?.[0] || 20;
    try {
        const page = await call(`/scans/${state.jobId}/results?cursor=${cursor}&limit=${limit}`);
        state.rows = page.results;
        state.next = page.nextCursor;
        renderResults();
        const start = cursor + 1, end = cursor + page.results.length;
        $("seo-results-range").textContent = page.results.length ? `Pages ${start}–${end}` : "";
        $("seo-results-previous").disabled = state.cursors.length < 2;
        $("seo-results-next").disabled = page.nextCursor == null;
        show($("seo-results-pagination"), state.cursors.length > 1 || page.nextCursor != null);
        if ($("seo-wcag-list-run")) $("seo-wcag-list-run").disabled = state.rows.length === 0;
    } catch (error) {
        showError($("seo-results-review-error"), error);
    }
}

function visibleRows() {
    return $("seo-issues-only").checked ? state.rows.filter(row => openIssues(row).length > 0) : state.rows;
}

function renderResults() {
    const rows = visibleRows();
    $("seo-results-body").replaceChildren(...rows.map(row => {
        const tr = element("tr");
        tr.dataset.resultId = row.contentGuid + ":" + row.language;
        tr.append(element("td", row.path));
        const name = element("td");
        name.append(element("strong", row.name), element("br"), element("small", row.language, "seo-manager-muted"));
        const issues = openIssues(row);
        const result = element("td", issues.length ? issues.map(f => f.message).join("; ") : "No issues");
        result.className = "seo-result-cell";
        const review = element("button", "Review", "btn-secondary");
        review.type = "button";
        review.addEventListener("click", () => openReview(state.rows.indexOf(row)));
        const action = element("td");
        action.append(review);
        tr.append(name, result, element("td", (row.reviewState || "").replace(/_/g, " ")), action);
        return tr;
    }));
    renderProgress();
}

function renderProgress() {
    const total = state.rows.length;
    const approved = state.rows.filter(row => row.reviewState === "approved").length;
    const error = state.rows.filter(row => row.reviewState !== "approved" && openIssues(row).length > 0).length;
    const pending = total - approved - error;
    show($("seo-review-progress"), total > 0);
    const percent = value => total ? `${Math.round(100 * value / total)}%` : "0%";
    $("seo-review-progress-percent").textContent = `${percent(approved)} reviewed`;
    $("seo-progress-approved").style.width = percent(approved);
    $("seo-progress-pending").style.width = percent(pending);
    $("seo-progress-error").style.width = percent(error);
    $("seo-count-approved").textContent = `${approved} approved`;
    $("seo-count-pending").textContent = `${pending} pending review`;
    $("seo-count-error").textContent = `${error} with issues`;
    show($("seo-progress-error-label"), error > 0);
}

// ---- Review ----

async function openReview(index, contentGuid, language) {
    state.index = index;
    const row = state.rows[index];
    const guid = contentGuid || row.contentGuid;
    try {
        const page = await call(`/pages/${guid}?language=${encodeURIComponent(language || row.language)}`);
        showState("seo-review-state");
        renderPage(page);
        selectTab("metadata");
        $("seo-review-page-name").focus();
    } catch (error) {
        showError(index >= 0 ? $("seo-results-review-error") : $("seo-view-page-error"), error);
    }
}

function renderPage(page) {
    state.page = page;
    $("seo-review-page-name").textContent = page.name;
    $("seo-review-breadcrumb").replaceChildren(...page.breadcrumb.map(part => element("li", part)));
    $("seo-review-language").textContent = page.language;
    $("seo-review-page-path").textContent = page.path;
    $("seo-review-publication").textContent = page.publicationStatus.replace(/_/g, " ");
    const preview = $("seo-review-preview");
    if (preview.getAttribute("src") !== page.previewUrl) preview.src = page.previewUrl;
    $("seo-review-open-preview").href = page.previewUrl;
    show($("seo-review-open-preview"), !!page.previewUrl);
    show($("seo-review-reload-preview"), true);
    $("seo-review-reload-preview").disabled = false;
    $("seo-review-open-cms").href = page.editUrl;
    show($("seo-review-nav"), state.index >= 0);
    $("seo-review-position").textContent = state.index >= 0 ? `${state.index + 1} of ${state.rows.length}` : "";
    $("seo-review-previous").disabled = state.index <= 0;
    $("seo-review-next").disabled = state.index < 0 || state.index >= state.rows.length - 1;
    show($("seo-back-to-results"), state.index >= 0);

    let configured = 0;
    for (const box of fieldElements) {
        const field = page.fields[box.dataset.seoField];
        show(box, !!field?.configured);
        if (!field?.configured) continue;
        configured++;
        const fallback = field.fallbackValue ? `${field.fallbackValue} (from ${field.fallbackProperty})` : "(empty)";
        box.querySelector("[data-seo-current]").textContent = field.value || fallback;
        draft(box).value = field.value || "";
        draft(box).dataset.saved = field.value || "";
        show(box.querySelector("[data-seo-suggestion]"), false);
        show(box.querySelector("[data-seo-applied]"), false);
        updateLength(box);
    }
    show($("seo-no-fields"), configured === 0);
    const issues = page.findings.filter(f => !f.ignored).length;
    $("seo-metadata-issue-count").textContent = issues;
    show($("seo-metadata-issue-count"), issues > 0);

    const fields = page.contentProperties || [];
    $("seo-review-fields-body").replaceChildren(...fields.map(p => {
        const tr = element("tr");
        tr.append(element("td", p.displayName), element("td", p.value));
        return tr;
    }));
    show($("seo-review-fields-empty"), fields.length === 0);

    const analyse = $("seo-analyse");
    if (!analyse.hasAttribute("aria-haspopup")) analyse.disabled = configured === 0;
    $("seo-publish").hidden = !page.canPublish;
    $("seo-publish").disabled = page.publicationStatus === "published";
    $("seo-wcag-results")?.replaceChildren();
    if ($("seo-wcag-status-text")) $("seo-wcag-status-text").textContent = "";
    show($("seo-wcag-issue-count"), false);
    updateDirty();

    if (state.index >= 0) {
        Object.assign(state.rows[state.index], { reviewState: page.reviewState, publicationStatus: page.publicationStatus, findings: page.findings });
        renderResults();
    }
}

const draft = box => box.querySelector("input, textarea");

function updateLength(box) {
    const field = state.page.fields[box.dataset.seoField];
    const length = box.querySelector("[data-seo-length]");
    length.textContent = field.maxLength ? `${draft(box).value.length} / ${field.maxLength}` : `${draft(box).value.length}`;
    show(length, true);
}

function changes() {
    const result = {};
    for (const box of fieldElements) {
        if (!box.hidden && draft(box).value !== draft(box).dataset.saved) result[box.dataset.seoField] = draft(box).value;
    }
    return result;
}

function updateDirty() {
    const dirty = Object.keys(changes()).length > 0;
    show($("seo-unsaved-changes"), dirty);
    $("seo-save-draft").disabled = !dirty;
}

async function pageAction(button, path, method, body, message) {
    button.disabled = true;
    $("seo-review-message").textContent = "";
    try {
        renderPage(await call(`/pages/${state.page.contentGuid}/${path}`, method, {
            language: state.page.language,
            expectedRevisionToken: state.page.revisionToken,
            operationId: crypto.randomUUID(),
            ...body
        }));
        $("seo-review-message").textContent = message;
        return true;
    } catch (error) {
        $("seo-review-message").textContent = error.message;
        button.disabled = false;
        return false;
    }
}

async function suggest(button, field) {
    if (button.hasAttribute("aria-haspopup")) {
        $("seo-ai-disabled-dialog")?.showModal();
        return;
    }
    const message = $("seo-suggestion-message");
    setBusy(button, true);
    show(message, true);
    message.textContent = "Asking the AI Assistant…";
    const values = {};
    fieldElements.filter(box => !box.hidden).forEach(box => values[box.dataset.seoField] = draft(box).value);
    try {
        const answer = await call(`/pages/${state.page.contentGuid}/suggest`, "POST", {
            field, values, language: state.page.language, expectedRevisionToken: state.page.revisionToken
        });
        for (const [name, suggestion] of Object.entries(answer.suggestions || {})) {
            const box = fieldElements.find(b => b.dataset.seoField === name);
            if (!box) continue;
            show(box.querySelector("[data-seo-suggestion]"), true);
            box.querySelector("[data-seo-value]").textContent = suggestion.suggestedValue || "";
            show(box.querySelector("[data-seo-proposal]"), !!suggestion.suggestedValue);
            show(box.querySelector("[data-seo-use]"), !!suggestion.suggestedValue);
            box.querySelector("[data-seo-analysis]").textContent = suggestion.analysis || "";
            show(box.querySelector("[data-seo-comment]"), !!suggestion.analysis);
        }
        $("seo-license-content").innerHTML = answer.licenseHtml || "";
        show($("seo-license-notice"), !!answer.licenseHtml);
        $("seo-limitations-content").textContent = answer.limitations || "";
        show($("seo-limitations-notice"), !!answer.limitations);
        message.textContent = "Suggestions are ready. Review them before you use them.";
    } catch (error) {
        message.textContent = error.message;
    } finally {
        setBusy(button, false);
    }
}

function showError(target, error) {
    target.textContent = error.message;
    show(target, true);
    setTimeout(() => show(target, false), 8000);
}

// ---- WCAG checker ----

function selectTab(name) {
    for (const tab of ["metadata", "wcag"]) {
        const button = $(`seo-${tab}-tab`);
        if (!button) continue;
        button.setAttribute("aria-selected", String(tab === name));
        button.tabIndex = tab === name ? 0 : -1;
        show($(`seo-${tab}-panel`), tab === name);
    }
    if (name === "wcag") {
        $("seo-wcag-run").disabled = !state.page;
        $("seo-wcag-scope").textContent = state.page ? `Checks ${state.page.previewUrl} (${state.page.language}) against WCAG 2.2 AA.` : "";
    }
}

function loadFrame(frame, url) {
    return new Promise((resolve, reject) => {
        frame.onload = () => resolve(frame);
        frame.onerror = reject;
        frame.src = url;
    });
}

const loadIgnoredRules = async () => (await call("/wcag/ignored-rules")) || { rules: [], revision: "empty" };
const issueCount = violations => violations.reduce((sum, v) => sum + v.nodes.length, 0);

/** Runs axe in the frame's page and returns its violations, less the ignored rules for that page. */
async function runAxe(frame, page, rules) {
    const win = frame.contentWindow;
    if (!win.axe) {
        await new Promise((resolve, reject) => {
            const script = win.document.createElement("script");
            script.src = wcagPanel.dataset.axeSrc;
            script.onload = resolve;
            script.onerror = () => reject(new Error("The accessibility checker could not be loaded."));
            win.document.head.append(script);
        });
    }
    const settings = JSON.parse(wcagPanel.dataset.wcagSettings || "{}");
    if (settings.configure) win.axe.configure(settings.configure);
    const results = await win.axe.run(settings.context || win.document, settings.runOptions || {
        runOnly: { type: "tag", values: ["wcag2a", "wcag2aa", "wcag21a", "wcag21aa", "wcag22aa"] }
    });
    return results.violations.map(v => ({ ...v, nodes: v.nodes.filter(n => !isIgnored(rules, v, n, page)) })).filter(v => v.nodes.length);
}

function isIgnored(rules, violation, node, page) {
    return rules.some(rule => rule.ruleId === violation.id && (
        rule.scope === "manual" ||
        (rule.scope === "pageType" && rule.contentTypeId === page?.contentTypeId) ||
        (rule.scope === "finding" && rule.resultId === page?.resultId && JSON.stringify(rule.target) === JSON.stringify(node.target))));
}

async function runWcag() {
    const button = $("seo-wcag-run");
    setBusy(button, true);
    $("seo-wcag-status-text").textContent = "Checking…";
    try {
        const frame = $("seo-review-preview");
        if (frame.contentDocument?.readyState !== "complete") await loadFrame(frame, state.page.previewUrl);
        const ignored = await loadIgnoredRules();
        renderWcag(await runAxe(frame, state.page, ignored.rules), ignored);
        $("seo-wcag-mark-reviewed").hidden = false;
        $("seo-wcag-mark-reviewed").disabled = false;
    } catch (error) {
        $("seo-wcag-status-text").textContent = error.message;
    } finally {
        setBusy(button, false);
    }
}

function renderWcag(violations, ignored) {
    const count = issueCount(violations);
    $("seo-wcag-status-text").textContent = count ? `${count} accessibility issues found` : "No accessibility issues found";
    $("seo-wcag-status-icon").textContent = count ? "!" : "✓";
    show($("seo-wcag-status-icon"), true);
    $("seo-wcag-issue-count").textContent = count;
    show($("seo-wcag-issue-count"), count > 0);
    const list = element("ul", undefined, "seo-wcag-list");
    for (const violation of violations) {
        for (const node of violation.nodes) {
            const item = element("li");
            const link = element("a", violation.help);
            link.href = violation.helpUrl;
            link.target = "_blank";
            link.rel = "noopener noreferrer";
            const ignore = element("button", "Ignore on this page", "btn-secondary");
            ignore.type = "button";
            ignore.addEventListener("click", () => ignoreFinding(ignored, violation, node, item));
            item.append(element("strong", `${violation.id} (${violation.impact || "minor"})`), " ", link,
                element("br"), element("code", node.target.join(" ")), " ", ignore);
            list.append(item);
        }
    }
    $("seo-wcag-results").replaceChildren(list);
}

async function ignoreFinding(ignored, violation, node, item) {
    const page = state.page;
    const rule = {
        scope: "finding", ruleId: violation.id, label: violation.help, resultId: page.resultId,
        pageName: page.name, language: page.language, outcome: "violation", target: node.target
    };
    try {
        const saved = await call("/wcag/ignored-rules", "PUT", { rules: [...ignored.rules, rule], revision: ignored.revision });
        Object.assign(ignored, saved);
        item.remove();
        $("seo-wcag-action-status").textContent = `Ignored ${violation.id} on this page.`;
    } catch (error) {
        $("seo-wcag-action-status").textContent = error.message;
    }
}

async function checkList() {
    let rules;
    try {
        ({ rules } = await loadIgnoredRules());
    } catch (error) {
        $("seo-wcag-list-progress").textContent = error.message;
        return;
    }
    state.stopList = false;
    show($("seo-wcag-list-stop"), true);
    $("seo-wcag-list-run").disabled = true;
    const frame = element("iframe");
    frame.title = "Accessibility check";
    frame.className = "seo-offscreen-frame";
    document.body.append(frame);
    const rows = [...state.rows];
    for (let i = 0; i < rows.length && !state.stopList; i++) {
        $("seo-wcag-list-progress").textContent = `Checking accessibility: ${i + 1} of ${rows.length}`;
        const cell = document.querySelector(`tr[data-result-id="${rows[i].contentGuid}:${rows[i].language}"] .seo-result-cell`);
        try {
            const page = await call(`/pages/${rows[i].contentGuid}?language=${encodeURIComponent(rows[i].language)}`);
            await loadFrame(frame, page.previewUrl);
            const count = issueCount(await runAxe(frame, page, rules));
            cell?.append(element("br"), element("small", `Accessibility: ${count ? count + " issues" : "no issues"}`));
        } catch (error) {
            cell?.append(element("br"), element("small", error.message));
        }
    }
    frame.remove();
    $("seo-wcag-list-progress").textContent = state.stopList ? "Accessibility check stopped" : "Accessibility check complete";
    show($("seo-wcag-list-stop"), false);
    $("seo-wcag-list-run").disabled = false;
}

// ---- Wiring ----

$("seo-filter-site").addEventListener("change", () => { $("seo-filter-language").value = ""; loadFilters(); });
$("seo-filter-language").addEventListener("change", loadFilters);
$("seo-filter-subtree").addEventListener("click", () => toggleSubtreeMenu($("seo-subtree-menu").hidden));
$("seo-subtree-search").addEventListener("input", event => renderSubtreeOptions(event.target.value));
$("seo-subtree-search").addEventListener("keydown", event => { if (event.key === "Escape") toggleSubtreeMenu(false); });
$("seo-find-pages").addEventListener("click", findPages);
$("seo-view-page").addEventListener("click", () => openReview(-1, state.subtree.contentGuid, $("seo-filter-language").value));
$("seo-stop-scan").addEventListener("click", async () => {
    const result = await call(`/jobs/${state.jobId}/cancel`, "POST", {}).catch(error => ({ error }));
    if (result.error) showError($("seo-results-review-error"), result.error);
    else onProgress(await call(`/jobs/${state.jobId}`));
});
$("seo-issues-only").addEventListener("change", renderResults);
$("seo-results-previous").addEventListener("click", () => { state.cursors.pop(); loadResults(state.cursors[state.cursors.length - 1]); });
$("seo-results-next").addEventListener("click", () => { state.cursors.push(state.next); loadResults(state.next); });
$("seo-back-to-results").addEventListener("click", () => showState("seo-results-state"));
$("seo-review-previous").addEventListener("click", () => openReview(state.index - 1));
$("seo-review-next").addEventListener("click", () => openReview(state.index + 1));
$("seo-review-reload-preview").addEventListener("click", () => $("seo-review-preview").contentWindow.location.reload());
$("seo-analyse").addEventListener("click", event => suggest(event.currentTarget, null));
for (const box of fieldElements) {
    box.querySelector("[data-seo-generate]").addEventListener("click", event => suggest(event.currentTarget, box.dataset.seoField));
    box.querySelector("[data-seo-use]").addEventListener("click", () => {
        draft(box).value = box.querySelector("[data-seo-value]").textContent;
        box.querySelector("[data-seo-applied]").textContent = "Suggestion applied. Save the draft to keep it.";
        show(box.querySelector("[data-seo-applied]"), true);
        updateLength(box);
        updateDirty();
    });
    draft(box).addEventListener("input", () => { updateLength(box); updateDirty(); });
}
$("seo-save-draft").addEventListener("click", event => pageAction(event.currentTarget, "save-draft", "POST", { changes: changes() }, "Draft saved."));
$("seo-publish").addEventListener("click", event => pageAction(event.currentTarget, "publish", "POST", {}, "Published."));
$("seo-mark-reviewed").addEventListener("click", event => pageAction(event.currentTarget, "review", "PUT", {}, "Marked as reviewed."));
$("seo-metadata-tab")?.addEventListener("click", () => selectTab("metadata"));
$("seo-wcag-tab")?.addEventListener("click", () => selectTab("wcag"));
$("seo-wcag-run")?.addEventListener("click", runWcag);
$("seo-wcag-mark-reviewed")?.addEventListener("click", async event => {
    if (await pageAction(event.currentTarget, "review", "PUT", {}, "Marked as reviewed.")) {
        $("seo-wcag-action-status").textContent = "Marked as reviewed.";
    }
});
$("seo-wcag-list-run")?.addEventListener("click", checkList);
$("seo-wcag-list-stop")?.addEventListener("click", () => state.stopList = true);

loadOptions();
