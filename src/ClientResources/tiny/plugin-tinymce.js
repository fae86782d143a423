/*
 * TinyMCE plugin "aiassistant": offers the AI Assistant's shortcuts for the edited rich-text property
 * (its settings come from AddAIAssistantToTinyMCE) and, unless image upload is disabled, image
 * generation. Answers come from the add-on's Api/Suggest and ImageApi endpoints.
 */
(function () {
    const settingNames = ["propname", "contentid", "lang", "correlationid", "shortcuts", "userInRole", "pluginclientid",
        "pluginversion", "pluginpath", "pluginmodulepath", "plugindisableupload", "imagewidth"];
    const isTrue = value => value === true || String(value).toLowerCase() === "true";

    async function post(url, body) {
        const response = await fetch(url, {
            method: "POST",
            headers: { "Content-Type": "application/json" },
            body: JSON.stringify(body)
        });
        const text = await response.text();
        let data = text;
        try { data = JSON.parse(text); } catch { /* some endpoints answer with plain text or HTML */ }
        if (!response.ok) {
            throw new Error(data?.error || data?.message || (typeof data === "string" && data) || `Request failed (${response.status})`);
        }
        return data;
    }

    tinymce.PluginManager.add("aiassistant", editor => {
        settingNames.forEach(name => editor.options.register(name, { processor: value => ({ valid: true, value }) }));
        const setting = name => editor.options.get(name);
        if (!isTrue(setting("userInRole"))) {
            return;
        }
        const request = extra => ({
            correlationId: setting("correlationid"),
            lang: setting("lang"),
            contentId: setting("contentid"),
            propName: setting("propname"),
            ui: "tinymce",
            ...extra
        });
        const notify = (text, type = "error") => editor.notificationManager.open({ text, type, timeout: 6000 });

        async function suggest(shortcut, prompt) {
            const selected = editor.selection.getContent();
            const text = selected || editor.getContent();
            editor.setProgressState(true);
            try {
                const answer = await post("/Api/Suggest", request({ text, shortcut, prompt, isHtml: true }));
                if (answer.error) {
                    notify(answer.error);
                } else if (answer.js === "prompt") {
                    askForInstructions();
                } else if (selected) {
                    editor.undoManager.transact(() => editor.selection.setContent(answer.text));
                } else {
                    editor.undoManager.transact(() => editor.setContent(answer.text));
                }
            } catch (error) {
                notify(error.message);
            } finally {
                editor.setProgressState(false);
            }
        }

        function askForInstructions() {
            editor.windowManager.open({
                title: "Ask AI Assistant",
                body: { type: "panel", items: [{ type: "textarea", name: "prompt", label: "What should the AI Assistant do with the text?" }] },
                buttons: [{ type: "cancel", text: "Cancel" }, { type: "submit", text: "Ask", primary: true }],
                onSubmit: api => {
                    const prompt = api.getData().prompt;
                    api.close();
                    if (prompt.trim()) suggest(undefined, prompt);
                }
            });
        }

        // "A||B|B1|B2||Translate|English": top-level shortcuts split by "||", their sub-items by "|".
        const menuItems = () => String(setting("shortcuts") || "").split("||").filter(Boolean).map(entry => {
            const [name, ...subs] = entry.split("|");
            return subs.length === 0
                ? { type: "menuitem", text: name, onAction: () => suggest(name) }
                : { type: "nestedmenuitem", text: name, getSubmenuItems: () => subs.map(sub => ({ type: "menuitem", text: sub, onAction: () => suggest(sub) })) };
        });

        async function generateImage() {
            try {
                await post("/ImageApi/Init", request({}));
            } catch (error) {
                notify(error.message);
                return;
            }
            editor.windowManager.open({
                title: "Generate image",
                body: { type: "panel", items: [{ type: "textarea", name: "prompt", label: "Describe the image" }] },
                buttons: [{ type: "cancel", text: "Cancel" }, { type: "submit", text: "Generate", primary: true }],
                onSubmit: async api => {
                    const prompt = api.getData().prompt;
                    api.block("Generating…");
                    try {
                        const result = await post("/ImageApi/Generate", request({ text: prompt }));
                        api.close();
                        chooseImage(prompt, result.assets[0].url);
                    } catch (error) {
                        api.unblock();
                        notify(error.message);
                    }
                }
            });
        }

        function chooseImage(prompt, url) {
            editor.windowManager.open({
                title: "Generated image",
                body: { type: "panel", items: [{ type: "htmlpanel", html: `<img src="${encodeURI(url)}" alt="" style="max-width:100%">` }] },
                buttons: [{ type: "cancel", text: "Cancel" }, { type: "submit", text: "Insert", primary: true }],
                onSubmit: async api => {
                    api.block("Saving the image…");
                    try {
                        const html = await post("/ImageApi/FetchImage", {
                            path: url, name: prompt, contentId: setting("contentid"), language: setting("lang"), propName: setting("propname")
                        });
                        const width = setting("imagewidth");
                        editor.insertContent(/\swidth=/.test(html) || !width ? html : html.replace("<img ", `<img width="${width}" `));
                        api.close();
                    } catch (error) {
                        api.unblock();
                        notify(error.message);
                    }
                }
            });
        }

        editor.ui.registry.addMenuButton("aiassistant", {
            text: "AI Assistant",
            tooltip: "AI Assistant",
            fetch: callback => callback([
                ...menuItems(),
                ...(isTrue(setting("plugindisableupload")) ? [] : [{ type: "menuitem", text: "Generate image…", onAction: generateImage }])
            ])
        });
        return { getMetadata: () => ({ name: "AI Assistant", url: setting("pluginpath") }) };
    });
})();
