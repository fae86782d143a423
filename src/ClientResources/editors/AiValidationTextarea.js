/*
 * Dojo editor widget "aiassistant/editors/AiValidationTextarea" for string properties: the host's
 * ValidationTextarea with the AI Assistant's icon and shortcut menu. Its settings are the editor
 * configuration that EditorDescriptorHelper sets (pluginiconpath, propname, correlationid, shortcuts,
 * autosuggest, minimalmode, inputtype). With autosuggest the answer replaces the
 * value at once; otherwise it is offered below the field. Minimal mode shows the icon without a label.
 */
define([
    "dojo/_base/declare",
    "dojo/_base/lang",
    "dojo/on",
    "dojo/dom-construct",
    "epi-cms/_ContentContextMixin",
    "epi/shell/widget/ValidationTextarea"
], function (declare, lang, on, domConstruct, _ContentContextMixin, ValidationTextarea) {

    var isTrue = function (value) { return String(value).toLowerCase() === "true"; };

    return declare([ValidationTextarea, _ContentContextMixin], {
        pluginiconpath: "",
        propname: "",
        correlationid: "",
        shortcuts: "",
        autosuggest: "False",
        minimalmode: "False",
        inputtype: "textarea",

        postCreate: function () {
            this.inherited(arguments);
            if (this.inputtype === "input") {
                this.textbox.rows = 1;
            }
            var bar = domConstruct.create("div", { "class": "aiassistant-bar" }, this.domNode, "after");
            var button = domConstruct.create("button", { type: "button", title: "AI Assistant" }, bar);
            domConstruct.create("img", { src: this.pluginiconpath, alt: "", width: 16, height: 16 }, button);
            if (!isTrue(this.minimalmode)) {
                domConstruct.create("span", { innerHTML: " AI Assistant" }, button);
            }
            this._menu = domConstruct.create("select", { "aria-label": "AI Assistant shortcut", style: "display:none" }, bar);
            domConstruct.create("option", { value: "", innerHTML: "Choose a shortcut…" }, this._menu);
            // "A||B|B1|B2": top-level shortcuts split by "||", their sub-items by "|".
            (this.shortcuts || "").split("||").forEach(function (entry) {
                var parts = entry.split("|");
                if (!parts[0]) { return; }
                if (parts.length === 1) {
                    domConstruct.create("option", { value: parts[0], innerHTML: parts[0] }, this._menu);
                } else {
                    var group = domConstruct.create("optgroup", { label: parts[0] }, this._menu);
                    parts.slice(1).forEach(function (sub) { domConstruct.create("option", { value: sub, innerHTML: sub }, group); });
                }
            }, this);
            this._answer = domConstruct.create("div", { "class": "aiassistant-answer", style: "display:none" }, bar);
            this.own(
                on(button, "click", lang.hitch(this, function () {
                    this._menu.style.display = this._menu.style.display === "none" ? "" : "none";
                })),
                on(this._menu, "change", lang.hitch(this, function () {
                    var shortcut = this._menu.value;
                    this._menu.value = "";
                    this._menu.style.display = "none";
                    if (shortcut) { this._suggest(shortcut); }
                }))
            );
        },

        _suggest: function (shortcut, prompt) {
            var context = this.getCurrentContext() || {};
            var body = {
                correlationId: String(this.correlationid),
                text: this.get("value") || "",
                lang: context.language,
                contentId: String(context.id || ""),
                propName: this.propname,
                shortcut: shortcut,
                prompt: prompt,
                isHtml: false,
                ui: "editor"
            };
            fetch("/Api/Suggest", { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(body) })
                .then(function (response) { return response.json(); })
                .then(lang.hitch(this, function (answer) {
                    if (answer.error) {
                        this._show(answer.error);
                    } else if (answer.js === "prompt") {
                        var instructions = window.prompt("What should the AI Assistant do with the text?");
                        if (instructions) { this._suggest(undefined, instructions); }
                    } else if (isTrue(this.autosuggest)) {
                        this._apply(answer.text);
                    } else {
                        this._show(answer.text, true);
                    }
                }), lang.hitch(this, function (error) { this._show(error.message); }));
        },

        _show: function (text, canUse) {
            domConstruct.empty(this._answer);
            domConstruct.create("p", { textContent: text }, this._answer);
            if (canUse) {
                var use = domConstruct.create("button", { type: "button", innerHTML: "Use" }, this._answer);
                on.once(use, "click", lang.hitch(this, function () { this._apply(text); }));
            }
            this._answer.style.display = "";
        },

        _apply: function (text) {
            this._answer.style.display = "none";
            this._setValueAttr(text, true);
        }
    });
});
