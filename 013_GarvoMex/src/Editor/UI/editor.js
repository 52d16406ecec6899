// The script editor in the host page. The app (PowerShellEditor.cs) calls editor.create, open,
// registerFile, setText and startLanguageClient; the page posts "created:", "changing:<text>" and
// "saving:" back, and, once the language client runs, the JSON-RPC messages for PowerShell Editor
// Services, whose answers the app posts in. The client is the plainest one: it opens the file,
// sends its changes and shows the diagnostics the server publishes.
(function () {
    const host = window.chrome && window.chrome.webview;
    const post = message => host && host.postMessage(message);
    const toUri = path => monaco.Uri.file(path.replace(/\\/g, '/'));

    let instance = null;
    let workspace = '';
    let version = 1;
    let nextId = 1;
    let clientStarted = false;
    let settingText = false;

    function send(message) {
        message.jsonrpc = '2.0';
        post(JSON.stringify(message));
    }

    function model() {
        return instance && instance.getModel();
    }

    function modelFor(file) {
        const uri = toUri(file.path);
        const existing = monaco.editor.getModel(uri);
        if (existing) {
            existing.setValue(file.content);
            return existing;
        }
        return monaco.editor.createModel(file.content, 'powershell', uri);
    }

    function didOpen() {
        const current = model();
        if (!clientStarted || !current) {
            return;
        }
        send({
            method: 'textDocument/didOpen',
            params: { textDocument: { uri: current.uri.toString(), languageId: 'powershell', version: version, text: current.getValue() } }
        });
    }

    window.editor = {
        create(options) {
            workspace = options.workspace || '';
            require.config({ paths: { vs: 'node_modules/monaco-editor/min/vs' } });
            require(['vs/editor/editor.main'], function () {
                instance = monaco.editor.create(document.getElementById('container'), {
                    language: 'powershell',
                    automaticLayout: true,
                    minimap: { enabled: !!options.enableMinimap },
                    theme: window.matchMedia('(prefers-color-scheme: dark)').matches ? 'vs-dark' : 'vs'
                });
                instance.onDidChangeModelContent(event => {
                    const current = model();
                    if (!settingText) {
                        post('changing:' + current.getValue());
                    }
                    if (clientStarted) {
                        send({
                            method: 'textDocument/didChange',
                            params: { textDocument: { uri: current.uri.toString(), version: ++version }, contentChanges: [{ text: current.getValue() }] }
                        });
                    }
                });
                instance.addCommand(monaco.KeyMod.CtrlCmd | monaco.KeyCode.KeyS, () => post('saving:'));
                post('created:');
            });
        },

        open(file) {
            instance.setModel(modelFor(file));
            version = 1;
            didOpen();
        },

        registerFile(file, withModel) {
            if (withModel) {
                modelFor(file);
            }
        },

        setText(text) {
            const current = model();
            if (current && current.getValue() !== text) {
                settingText = true;
                try {
                    current.setValue(text);
                } finally {
                    settingText = false;
                }
            }
        },

        startLanguageClient() {
            send({
                id: nextId++,
                method: 'initialize',
                params: {
                    processId: null,
                    rootUri: workspace ? toUri(workspace).toString() : null,
                    capabilities: { textDocument: { publishDiagnostics: {} } }
                }
            });
        }
    };

    // What PowerShell Editor Services answers, posted in by the app.
    if (host) {
        host.addEventListener('message', event => {
            let message;
            try {
                message = JSON.parse(event.data);
            } catch (e) {
                return;
            }
            if (message.id && message.result && message.result.capabilities) {
                send({ method: 'initialized', params: {} });
                clientStarted = true;
                didOpen();
            } else if (message.method === 'textDocument/publishDiagnostics') {
                const target = monaco.editor.getModel(monaco.Uri.parse(message.params.uri));
                if (target) {
                    monaco.editor.setModelMarkers(target, 'pses', message.params.diagnostics.map(d => ({
                        startLineNumber: d.range.start.line + 1,
                        startColumn: d.range.start.character + 1,
                        endLineNumber: d.range.end.line + 1,
                        endColumn: d.range.end.character + 1,
                        message: d.message,
                        severity: d.severity === 1 ? monaco.MarkerSeverity.Error
                            : d.severity === 2 ? monaco.MarkerSeverity.Warning : monaco.MarkerSeverity.Info
                    })));
                }
            } else if (message.id && message.method) {
                // A request from the server (configuration, workspace folders...): answered empty.
                send({ id: message.id, result: null });
            }
        });
    }
})();
