using System;

namespace BriroVex.Models
{
    /// <summary>
    /// How a captured node or item shows in the manager windows: the text filter adds or removes
    /// Hidden, the show-only toggles set one of the VisibleIf modes.
    /// </summary>
    [Flags]
    public enum CapturedTreeVisibility
    {
        Visible = 0,
        Hidden = 1,
        VisibleIfIncluded = 2,
        VisibleIfExcluded = 4
    }
}
