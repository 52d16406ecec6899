/*
 * Wraps a Snippet model as an observable item for binding. Prefix, description and body are held
 * as string arrays and exposed as single strings: they are joined on read and split on write, so
 * edits go straight into the wrapped Snippet. Each setter also raises notifications for the
 * properties derived from it.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoMex.Snippets;

namespace GarvoMex.UI.ScriptExplorer;

internal partial class UISnippet : ObservableObject
{
    /// <summary>
    /// For example, the prefix array ["log", "lg"] reads as "log;lg", and setting "a;b" stores
    /// ["a", "b"].
    /// </summary>
    private const char PrefixSeparator = ';';
    private readonly Snippet _snippet;

    public UISnippet() : this(new Snippet()) { }

    /// <summary>
    /// The new wrapper shares the same Snippet object rather than a copy, so edits through either
    /// wrapper change both.
    /// </summary>
    public UISnippet(UISnippet snippet) : this(snippet.Snippet)
    { }

    public UISnippet(Snippet snippet)
    {
        _snippet = snippet;

        _isVisible = true;
    }

    public string Name
    {
        get => _snippet.Name;

        set
        {
            _snippet.Name = value;

            OnPropertyChanged(nameof(Name));
            // Display is built from Name, so bindings to it must refresh as well.
            OnPropertyChanged(nameof(Display));
        }
    }

    public string? Prefix
    {
        get => _snippet.Prefix is null ? null : string.Join(PrefixSeparator, _snippet.Prefix);

        set
        {
            // Setting null stores null. An empty string stores a one-element array holding an
            // empty string.
            _snippet.Prefix = value?.Split(PrefixSeparator);

            OnPropertyChanged(nameof(Prefix));
            OnPropertyChanged(nameof(Display));
        }
    }

    public string? Description
    {
        get => _snippet.Description is null ? null : string.Join(Environment.NewLine, _snippet.Description);

        set
        {
            // The split is on the exact Environment.NewLine string, so lines separated by any
            // other line ending stay together as one element.
            _snippet.Description = value?.Split(Environment.NewLine);

            OnPropertyChanged(nameof(Description));
        }
    }

    public string? Body
    {
        get => _snippet.Body is null ? null : string.Join(Environment.NewLine, _snippet.Body);

        set
        {
            _snippet.Body = value?.Split(Environment.NewLine);

            OnPropertyChanged(nameof(Body));
        }
    }

    public SnippetSource Source
    {
        get => _snippet.Source;

        set
        {
            _snippet.Source = value;

            OnPropertyChanged(nameof(Source));
            // CanModify is derived from Source.
            OnPropertyChanged(nameof(CanModify));
        }
    }

    public bool CanModify => _snippet.Source is SnippetSource.User;

    public Snippet Snippet => _snippet;

    /// <summary>
    /// A null Prefix concatenates as empty, so the result is "Name | ".
    /// </summary>
    public string Display => Name + " | " + Prefix;

    /// <summary>
    /// The toolkit generates a public EditCommand property with change notification from this
    /// field.
    /// </summary>
    [ObservableProperty]
    private System.Windows.Input.ICommand? _editCommand;

    [ObservableProperty]
    private System.Windows.Input.ICommand? _deleteCommand;

    [ObservableProperty]
    private bool _isVisible;
}
