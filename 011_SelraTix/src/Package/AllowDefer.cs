namespace SelraTix.Package
{
    /// <summary>
    /// Whether a deployment may be deferred by the user (PSADT's -AllowDefer / -AllowDeferCloseApps).
    /// </summary>
    public enum AllowDefer
    {
        None,
        DontAllow,
        Allow,
        AllowOnlyIfHaveRunningApps
    }
}
