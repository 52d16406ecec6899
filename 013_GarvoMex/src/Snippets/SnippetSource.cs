namespace GarvoMex.Snippets;

/// <summary>
/// Where a snippet comes from: the built-in file shipped with the app, or the user's file.
/// </summary>
public enum SnippetSource
{
    App,
    User
}
