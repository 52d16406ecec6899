/*
 * Reads and rewrites one assignment inside a parsed PowerShell hashtable by treating the
 * hashtable's child fragments as a flat list. The constructor finds the assignment once through
 * Match and keeps it in _fragment. Value hands the text after "=" to the subclass's ReadVariable.
 * The setter either removes the assignment's fragments, replaces them in place, or appends a new
 * line before the hashtable's last child. It then rebuilds _fragment from the new children so
 * later reads and writes find them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using SelraTix.Commons;

namespace GarvoMex.AppDeployToolkit.V4
{
    internal abstract class AdtSessionVariable<T>
    {
        /// <summary>
        /// Static, so one builder is shared by every variable of every type argument. It turns the
        /// assignment text built in the setter into fragments.
        /// </summary>
        private static readonly Ps1FileFragmentBuilder Ps1FileFragmentBuilder = new();
        private readonly HashTable _adtSession;
        private readonly string _variableName;
        private readonly bool _optional;
        private readonly Regex _matcher;

        private AdtSessionVariableFragment _fragment;

        protected AdtSessionVariable(HashTable adtSession, string variableName, bool optional)
        {
            this._adtSession = adtSession;
            this._variableName = variableName;
            this._optional = optional;
            // Matches a line that starts with optional whitespace, then the variable name, then
            // "=". variableName is placed into the pattern as written.
            this._matcher = new Regex($@"^\s*{variableName}\s*=");

            // Found only once. Other changes to the hashtable after this point are not seen unless
            // made through this object's setter.
            this._fragment = Match(this._adtSession, this._matcher);
        }

        public T Value
        {
            get
            {
                if (this._fragment == null)
                    return default;

                string valueText;
                // A one-line assignment is a single text fragment. For example, "
                // ForceWimDetection = $true" splits at its first "=" into "    ForceWimDetection "
                // and " $true", and the trimmed "$true" is parsed.
                if (this._fragment.Children.Count == 1 && this._fragment.Children[0] is TextFragment textFragment)
                {
                    var text = textFragment.Text;
                    if (text.IsEmpty())
                        return default;

                    var parts = text.Split('=', 2, StringSplitOptions.RemoveEmptyEntries);
                    // A line ending in "=" leaves one part once empty entries are removed, so it
                    // reads as the default.
                    if (parts.Length <= 1)
                        return default;

                    valueText = parts[1].Trim();
                }
                else
                {
                    // A multi-fragment assignment skips its first fragment, which holds the name
                    // and "=". The texts of the remaining fragments are joined and trimmed as the
                    // value.
                    valueText = string.Join(string.Empty, this._fragment.Children.Skip(1).Select(fragment => fragment.Text)).Trim();
                }

                return this.ReadVariable(valueText);
            }
            set
            {
                // An unchanged value leaves the text alone. This also means the removal branch
                // below always has a non-null _fragment, because a missing fragment reads as
                // default.
                if (Equals(this.Value, value))
                    return;

                // Setting an optional variable to its default deletes the assignment instead of
                // writing "= $false" or similar. The newline that followed it is also removed, so
                // no blank line is left behind.
                if (Equals(value, default(T)) && this._optional)
                {
                    var index = this.AdtSession.Children.IndexOf(this._fragment.Children.First());
                    this.AdtSession.Children.RemoveRange(index, this._fragment.Children.Count);

                    if (this.AdtSession.Children[index] is TextFragment newlineFragment && newlineFragment.Text == TextFragment.NewLine.Text)
                    {
                        this.AdtSession.Children.RemoveAt(index);
                    }

                    this._fragment = null;
                }
                else
                {
                    // Rebuilds the whole assignment as one line, indented to the hashtable's
                    // depth. For a bool true this gives the padding followed by "ForceWimDetection
                    // = $true".
                    var text = ScriptUtils.CalculatePadding(this.AdtSession.Depth) + this._variableName + " = " + this.WriteVariable(value);
                    var fragment = Ps1FileFragmentBuilder.Build(text);

                    if (this._fragment is not null)
                    {
                        var index = this.AdtSession.Children.IndexOf(this._fragment.Children.First());

                        this.AdtSession.Children.RemoveRange(index, this._fragment.Children.Count);
                        this.AdtSession.Children.InsertRange(index, fragment.Children);
                    }
                    else
                    {
                        // A new assignment goes before the last child, which is expected to be the
                        // closing "}". A newline follows it so the next entry starts on its own
                        // line.
                        this.AdtSession.Children.InsertRange(this.AdtSession.Children.Count - 1, [.. fragment.Children, TextFragment.NewLine]);
                    }

                    // The cached fragment is rebuilt from the inserted children, so the next read
                    // or write finds them at their new index.
                    this._fragment = new AdtSessionVariableFragment(this.AdtSession.Depth);
                    this._fragment.Children.AddRange(fragment.Children);
                }
            }
        }

        protected HashTable AdtSession => this._adtSession;

        protected string VariableName => this._variableName;

        protected abstract T ReadVariable(string fromFragment);
        protected abstract string WriteVariable(T fromValue);

        /// <summary>
        /// Starts collecting at the first non-empty, non-newline text fragment the regex matches.
        /// It then adds each following child until a newline or a comment fragment, neither of
        /// which is included. Returns null if no child matches.
        /// </summary>
        private static AdtSessionVariableFragment Match(HashTable adtSession, Regex matcher)
        {
            AdtSessionVariableFragment fragment = null;

            foreach (var child in adtSession.Children)
            {
                if (fragment is null)
                {
                    if (child is TextFragment textFragment
                        && textFragment.Text.IsNotEmpty()
                        && textFragment.Text != TextFragment.NewLine.Text
                        && matcher.Match(textFragment.Text).Success)
                    {
                        fragment = new AdtSessionVariableFragment(adtSession.Depth);
                        fragment.Children.Add(child);
                    }
                }
                else
                {
                    if (child is TextFragment childTextFragment
                        && childTextFragment.Text == TextFragment.NewLine.Text)
                    {
                        break;
                    }

                    if (child is CommentFragment)
                    {
                        break;
                    }

                    fragment.Children.Add(child);
                }
            }

            return fragment;
        }
    }
}
