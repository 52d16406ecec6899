/*
 * Edits one PowerShell command line inside an owner composite of the fragment tree. The
 * constructor finds an existing command by name prefix and derives indentation from the owner's
 * depth. AddCommand inserts the command after the commands that CommandOrder lists before it,
 * AddCommandLast appends it, and RemoveCommand deletes it and trims the blank lines around it. The
 * argument methods rewrite CommandLine's text through ScriptUtils' argument map, and they do
 * nothing while CommandLine is null.
 */
using SelraTix.Commons;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace GarvoMex.AppDeployToolkit;

public class PsCommand
{
    internal PsCommand(CompositeTextFragment ownerFragment, string functionName, IReadOnlyCollection<string> commandOrder = null)
    {
        OwnerFragment = ownerFragment;
        Command = functionName;
        LeftPadding = ScriptUtils.CalculatePadding(ownerFragment.Depth);
        CommandOrder = commandOrder ?? new List<string>().AsReadOnly();
        // The owner subtree is searched once, here. If the command is not found, CommandLine stays
        // null until AddCommand or AddCommandLast creates it.
        CommandLine = FindCommandLine();
    }

    internal string Command { get; }
    internal CompositeTextFragment OwnerFragment { get; }
    internal string LeftPadding { get; }
    internal ITextFragment CommandLine { get; set; }
    private IReadOnlyCollection<string> CommandOrder { get; }

    internal void AddCommand()
    {
        // Any text line under the owner whose trimmed text starts with the command name counts as
        // present, so repeated calls change nothing.
        var existingCommandLine = ScriptUtils.FindTextLine(line => line.TrimStart().StartsWith(Command), OwnerFragment);
        if (existingCommandLine != null)
        {
            //Already inserted, do not attempt to insert
            return;
        }

        CommandLine = new CommandFragment(LeftPadding + Command, OwnerFragment.Depth); //Ensure the new line is inserted before any empty lines

        var commandLineIdx = FindNextLineIndex();

        // At index 0 the command is preceded by a line break. Elsewhere a break is added only when
        // the preceding child is not blank, so blank lines are not doubled.
        if(commandLineIdx == 0)
        {
            OwnerFragment.Children.Insert(commandLineIdx++, TextFragment.NewLine);
        }
        else
        {
            var prevCommandLineIdx = commandLineIdx - 1;
            if(prevCommandLineIdx >= 0 && !string.IsNullOrWhiteSpace(OwnerFragment.Children[prevCommandLineIdx].Text))
            {
                OwnerFragment.Children.Insert(commandLineIdx++, TextFragment.NewLine);
            }
        }

        OwnerFragment.Children.Insert(commandLineIdx, CommandLine);
        OwnerFragment.Children.Insert(commandLineIdx++, TextFragment.NewLine);
    }

    internal int AddCommandLast(bool noEmptyLineBeforeCommand = false)
    {
        if (CommandLine == null)
        {
            if (!noEmptyLineBeforeCommand)
            {
                // Counts the trailing whitespace-only text children. With fewer than two, one
                // NewLine is appended before the command.
                var emptyLines = Enumerable.Reverse(OwnerFragment.Children).TakeWhile(fragment => fragment is TextFragment && string.IsNullOrWhiteSpace(fragment.Text)).Count();
                if (emptyLines < 2)
                {
                    OwnerFragment.Children.Add(TextFragment.NewLine);
                }
            }
            
            CommandLine = new CommandFragment(LeftPadding + Command, OwnerFragment.Depth); //Ensure the new line is inserted before any empty lines
            OwnerFragment.Children.Add(CommandLine);
        }
        return OwnerFragment.Children.IndexOf(CommandLine);
    }

    internal void RemoveCommand()
    {
        if (CommandLine == null)
            return;

        var (composite, idx) = MatchCommandLine();
        // A CommandLine that is set but cannot be found under the owner raises an exception
        // instead of being ignored.
        if(idx == -1)
            throw new ArgumentOutOfRangeException();

        composite.Children.RemoveAt(idx);
        CommandLine = null;
        CleanupEmptyLinesAboveRemovedCommand(composite, idx);
    }


    internal void AddCommandArgument(string argName, string argValue = "")
    {
        if (CommandLine == null)
            return;

        // An argument that is already present leaves the line unchanged. Example: 'Execute-Process
        // -Path x' plus ('-WindowStyle', 'Hidden') becomes 'Execute-Process -Path x -WindowStyle
        // Hidden'.
        if (ScriptUtils.HasArg(CommandLine.Text, argName))
            return;

        if (!CommandLine.Text.EndsWith(" "))
            CommandLine.Text += " ";

        CommandLine.Text += argName;
        if (argValue.IsNotEmpty())
        {
            CommandLine.Text += $" {argValue}";
        }
    }
    internal void UpdateCommandArgument(string argName, string argValue)
    {
        if (CommandLine == null)
            return;

        if (ScriptUtils.HasArg(CommandLine.Text, argName))
        {
            var currentArgValue = ScriptUtils.FindArgValueAsString(CommandLine.Text, argName);

            var argPattern = BuildArgReplacePattern(argName, currentArgValue);
            var replaceValue = $" {argName} {argValue} ";

            // A match evaluator is used so that '$' in the new value is inserted literally instead
            // of being read as a substitution. Example: on 'Cmd -A 1 -B 2', updating -A to 3
            // replaces ' -A 1 ' with ' -A 3 ', giving 'Cmd -A 3 -B 2'.
            CommandLine.Text = Regex.Replace(CommandLine.Text, argPattern, _ => replaceValue).TrimEnd();
        }
        else
        {
            //Argument does not exist add it
            AddCommandArgument(argName, argValue);
        }
    }

    internal void RemoveCommandArgument(string argName)
    {
        if (CommandLine == null || !ScriptUtils.HasArg(CommandLine.Text, argName))
            return;

        var argValue = ScriptUtils.FindArgValueAsString(CommandLine.Text, argName);
        var pattern = BuildArgReplacePattern(argName, argValue);
        // Example: removing -A from 'Cmd -A 1 -B 2' collapses ' -A 1 ' to one space, giving 'Cmd
        // -B 2'.
        CommandLine.Text = Regex.Replace(CommandLine.Text, pattern, " ").TrimEnd();
    }

    internal bool HasArgument(string argName)
    {
        if (CommandLine == null)
            return false;

        return ScriptUtils.HasArg(CommandLine.Text, argName);
    }

    internal string GetArgumentValue(string argName)
    {
        if (CommandLine == null)
            return null;

        // Returns the first value as written, with any quotes kept.
        return ScriptUtils.FindArgValue(CommandLine.Text, argName);
    }

    /// <summary>
    /// Scans back and then forward from fromIndex over blank text children, and removes endIdx -
    /// startIdx - 1 of them starting at startIdx. Example: children [cmd, '', '', '', cmd] with
    /// fromIndex 1 give startIdx 1 and endIdx 3, so one blank is removed. If the child at fromIndex
    /// is not blank, nothing is removed.
    /// </summary>
    internal void CleanupEmptyLinesAboveRemovedCommand(CompositeTextFragment composite, int fromIndex)
    {
        if (fromIndex < composite.Children.Count)
        {
            int startIdx = 0;
            int endIdx = 0;
            for (int i = fromIndex; i >= 0; i--)
            {
                var fragment = composite.Children[i];
                if (fragment is not TextFragment || !string.IsNullOrWhiteSpace(fragment.Text))
                {
                    break;
                }

                startIdx = i;
            }

            for (int i = fromIndex; i < composite.Children.Count; i++)
            {
                var fragment = composite.Children[i];
                if (fragment is not TextFragment || !string.IsNullOrWhiteSpace(fragment.Text))
                {
                    break;
                }

                endIdx = i;
            }

            var rangeToRemove = endIdx - startIdx - 1;
            if (rangeToRemove > 0)
            {
                composite.Children.RemoveRange(startIdx, rangeToRemove);
            }
        }
    }

    private int FindNextLineIndex()
    {
        var commandIdx = 0; //Insert values into Ps file before any of new install steps
        var prevCommands = new List<string>();
        // Collects the CommandOrder entries listed before this command. If no entry starts with
        // the command, it is inserted at index 0.
        foreach (var command in CommandOrder)
        {
            if(command.StartsWith(Command))
                break;
            prevCommands.Add(command);
        }

        if(prevCommands.Count == CommandOrder.Count)
            return commandIdx;

        // Finds the last direct child command that starts with any earlier entry. Example: order
        // [A, B, C] for C, with children [NL, A, NL, B, NL], matches index 3, so the insert index
        // is 4.
        for (int i = 0; i < OwnerFragment.Children.Count; i++)
        {
            var candidateFragment = OwnerFragment.Children[i];
            foreach (var prevCommand in prevCommands)
            {
                if (candidateFragment is CommandFragment candidateCommand &&
                    candidateCommand.Text.IsNotEmpty() &&
                    candidateCommand.Text.TrimStart().StartsWith(prevCommand))
                {
                    commandIdx = i;
                }
            }
        }

        if(commandIdx == 0 || commandIdx == OwnerFragment.Children.Count - 1)
            return commandIdx;

        return commandIdx + 1;
    }

    /// <summary>
    /// Depth-first search that returns the CommandFragment containing a line that starts with the
    /// command name, not the line itself.
    /// </summary>
    private CommandFragment FindCommandLine()
    {
        Stack<CompositeTextFragment> composites = new Stack<CompositeTextFragment>();
        composites.Push(OwnerFragment);
        while (composites.Count > 0)
        {
            CompositeTextFragment fragment = composites.Pop();
            for (var i = 0; i < fragment.Children.Count; i++)
            {
                ITextFragment textFragment = fragment.Children[i];
                if (textFragment is CompositeTextFragment composite)
                {
                    composites.Push(composite);
                }
                else if (fragment is CommandFragment commandFragment && textFragment.Text.TrimStart().StartsWith(Command))
                {
                    return commandFragment;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns CommandLine's direct parent and its index there, or (null, -1).
    /// </summary>
    private (CompositeTextFragment, int) MatchCommandLine()
    {
        Stack<CompositeTextFragment> composites = new Stack<CompositeTextFragment>();
        composites.Push(OwnerFragment);
        while (composites.Count > 0)
        {
            CompositeTextFragment fragment = composites.Pop();
            for (var i = 0; i < fragment.Children.Count; i++)
            {
                ITextFragment textFragment = fragment.Children[i];
                if (CommandLine.Equals(textFragment)) //We found match. Return match
                    return (fragment, i);
                
                if (textFragment is CompositeTextFragment composite)
                {
                    composites.Push(composite);
                }
            }
        }

        return (null, -1);
    }

    private string BuildArgReplacePattern(string argName, string argValue)
    {
        // The lookahead stops '-Path' from matching '-PathName' or '-Path-X'.
        var pattern = $@"\s*{argName}(?![\w-])";
        if (argValue.IsNotEmpty())
        {
            pattern += $@"\s+{Regex.Escape(argValue)}";
        }
        pattern += @"\s*";

        return pattern;
    }
}
