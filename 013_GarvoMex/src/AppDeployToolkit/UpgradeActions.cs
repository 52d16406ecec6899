/*
 * Keeps a list of upgrade actions in step with the region fragments of one composite script
 * fragment. The constructor asks the subclass to turn each child region into an action. Setting
 * Actions removes the old actions' fragments and inserts the new ones after the last non-blank
 * child that is not an install-phase marker comment, with pairs of newlines around them. The
 * public factory methods hand that same fragment to the subclass creators.
 */
using System.Collections.Generic;
using System.Linq;
using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit;

public abstract class UpgradeActions : IUpgradeActions
{
    public UpgradeActions(CompositeTextFragment fragment)
    {
        _fragment = fragment;
        _upgradeActions = new List<IUpgradeAction>();
        foreach (ITextFragment textFragment in _fragment.Children)
        {
            if (textFragment is RegionFragment region)
            {
                if (TryCreateUpgradeActionFromRegion(region, out IUpgradeAction? upgradeAction))
                {
                    // The subclass must return a non-null action whenever it reports success.
                    _upgradeActions.Add(upgradeAction!);
                }
            }
        }
    }

    private readonly CompositeTextFragment _fragment;

    private readonly List<IUpgradeAction> _upgradeActions;

    public List<IUpgradeAction> Actions
    {
        // Returns a copy, so changes to the returned list reach the script only when assigned
        // back.
        get => _upgradeActions.ToList();
        set
        {
            // Only BaseUpgradeAction instances expose a fragment, so other action types leave
            // nothing to remove here.
            foreach (ITextFragment textFragment in _upgradeActions.OfType<BaseUpgradeAction>().Select(action => action.Fragment))
            {
                _fragment.Children.Remove(textFragment);
            }

            if (value.IsNotEmpty())
            {
                var fragmentsToAdd = new List<ITextFragment>();
                // For children [A, blank, marker] the last qualifying child is A at index 0, so
                // startIdx is 1; with no qualifying child it is 0.
                int startIdx = _fragment.Children.Where(child => !string.IsNullOrWhiteSpace(child.Text))
                        .Where(child => !ScriptUtils.IsInstallPhaseMarkerComment(child.Text))
                        .LastOrDefault()?.Apply(_fragment.Children.IndexOf) + 1 ?? 0;
                // Drops blank lines at the insertion point so that repeated assignments do not
                // pile up empty lines.
                CleanupEmptyLeadingLines(startIdx);
                fragmentsToAdd.Add(TextFragment.NewLine);
                fragmentsToAdd.Add(TextFragment.NewLine);
                for (int i = 0; i < value.Count; i++)
                {
                    // Throws InvalidCastException if any action does not derive from
                    // BaseUpgradeAction.
                    fragmentsToAdd.Add(((BaseUpgradeAction)value[i]).Fragment);
                    if (i < value.Count - 1)
                    {
                        // newlines between consecutive upgrade actions
                        fragmentsToAdd.Add(TextFragment.NewLine);
                        fragmentsToAdd.Add(TextFragment.NewLine);
                    }
                }
                // Empty line after the end of the last upgrade action
                fragmentsToAdd.Add(TextFragment.NewLine);
                fragmentsToAdd.Add(TextFragment.NewLine);
                
                _fragment.Children.InsertRange(startIdx, fragmentsToAdd);
            }
            else
            {
                // With no actions, leading blanks are trimmed and replaced by exactly two newlines
                // at the top.
                CleanupEmptyLeadingLines(0);
                _fragment.Children.InsertRange(0, new[]{TextFragment.NewLine, TextFragment.NewLine});
            }

            _upgradeActions.Clear();
            _upgradeActions.AddRange(value);
        }
    }

    protected abstract IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript(
        CompositeTextFragment parentFragment);

    public IRemoveMsiUsingProductCodeScript NewRemoveMsiUsingProductCodeScript()
    {
        return NewRemoveMsiUsingProductCodeScript(_fragment);
    }
    
    protected abstract IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript(
        CompositeTextFragment parentFragment);
    
    public IRemoveExeUsingCommandLineScript NewRemoveExeUsingCommandLineScript()
    {
        return NewRemoveExeUsingCommandLineScript(_fragment);
    }
    
    protected abstract IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript(
        CompositeTextFragment parentFragment);
    
    public IRemoveMsiUsingProductNameScript NewRemoveMsiUsingProductNameScript()
    {
        return NewRemoveMsiUsingProductNameScript(_fragment);
    }

    protected abstract bool TryCreateUpgradeActionFromRegion(RegionFragment region, out IUpgradeAction? upgradeAction);
    
    private void CleanupEmptyLeadingLines(int startingFromIndex)
    {
        int numLinesToCleanup = 0;
        // Counts only the unbroken run of whitespace-only TextFragments and stops at the first
        // other child.
        for (var i = startingFromIndex; i < _fragment.Children.Count; i++)
        {
            ITextFragment child = _fragment.Children[i];
            if (child is TextFragment && string.IsNullOrWhiteSpace(child.Text))
            {
                numLinesToCleanup++;
            }
            else
            {
                break;
            }
        }
        if (numLinesToCleanup > 0)
        {
            _fragment.Children.RemoveRange(startingFromIndex, numLinesToCleanup);
        }
    }
}
