/*
 * Shared text helpers for editing PowerShell scripts. They search fragment trees and raw text for
 * lines, recognise install-phase marker comments, escape and unescape single- or double-quoted
 * string contents, add or strip enclosing quotes, and build indentation. All argument lookups go
 * through MapArgValues. It maps each '-Name' in a command line to its value and keeps quoted
 * values that contain spaces together. PsCommand edits command lines through these lookups.
 */
using System.Linq;
using System.Collections.ObjectModel;
using SelraTix.Commons;
using System.Text.RegularExpressions;
using System.Management.Automation.Language;

namespace GarvoMex.AppDeployToolkit;

internal static class ScriptUtils
{
    /// <summary>
    /// Used as prefixes: a line is a marker when its trimmed text starts with any entry, so
    /// '##*===' also matches longer separator lines.
    /// </summary>
    public static readonly IReadOnlyCollection<string> InstallPhaseMarkerComments = 
        new HashSet<string> {
            "##*===", "##* PRE-INSTALLATION", "##* PRE-UNINSTALLATION", "##* PRE-REPAIR", "##* INSTALLATION", "##* UNINSTALLATION", "##* REPAIR", "##* POST-INSTALLATION", "##* POST-UNINSTALLATION", "##* POST-REPAIR",
            "##* MARK: PRE-INSTALLATION", "##* MARK: PRE-UNINSTALLATION", "##* MARK: PRE-REPAIR", "##* MARK: INSTALLATION", "##* MARK: UNINSTALLATION", "##* MARK: REPAIR", "##* MARK: POST-INSTALLATION", "##* MARK: POST-UNINSTALLATION", "##* MARK: POST-REPAIR",
            "##===", "## MARK: Pre-Install", "## MARK: Pre-Uninstall", "## MARK: Pre-Repair", "## MARK: Install", "## MARK: Uninstall", "## MARK: Repair", "## MARK: Post-Install", "## MARK: Post-Uninstall", "## MARK: Post-Repair"
        }.AsReadOnly();

    /// <summary>
    /// Searches depth-first in child order and returns the first matching text line with its direct
    /// parent, or null. The parent is null when fragmentToSearch itself matches.
    /// </summary>
    public static TextLineSearchMatch FindTextLine(Func<string, bool> predicate, ITextFragment fragmentToSearch, CompositeTextFragment parent = null)
    {
        if (fragmentToSearch is TextFragment textFragment && predicate(textFragment.Text))
        {
            return new TextLineSearchMatch{ CompositeOwner = parent, TextLine = textFragment };
        }

        if (fragmentToSearch is CompositeTextFragment composite)
        {
            foreach (var child in composite.Children)
            {
                var match = FindTextLine(predicate, child, composite);
                if (match != null)
                    return match;
            }
        }

        return null;
    }


    /// <summary>
    /// Ordered because the replacements run in sequence. Example: a, tab, b, double quote becomes
    /// a`tb followed by two double quotes.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> DoubleQuoteStringEscapeSequence =
        new ReadOnlyDictionary<string, string>(new OrderedDictionary<string, string>
        {
            //string: backtick -> double-backtick
            ["`"] = "``", // Should be first so that 'newLine', 'carriageReturn' and 'tab' get processed with their backtick
            //string: newline -> backtickNewline
            ["\n"] = "`n",
            //string: carriage-return -> backtick-C-Return
            ["\r"] = "`r",
            //string: tab -> backtick-Tab
            ["\t"] = "`t",
            //string: doubleQuote -> doubleQuote-doubleQuote
            ["\""] = "\"\""
        });

    /// <summary>
    /// Lookup table for the evaluator in UnEscapeString. The 'regex' entry holds the pattern for a
    /// backtick plus any one character rather than a sequence.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, string> DoubleQuoteStringUnEscapeSequence =
        new ReadOnlyDictionary<string, string>(new OrderedDictionary<string, string>
        {
            //string: backtickNewline -> newline
            ["`n"] = "\n",
            //string: backtick-C-Return -> carriage-return
            ["`r"] = "\r",
            //string: backtick-Tab -> tab
            ["`t"] = "\t",
            //string: backtick-doubleQuote -> doubleQuote
            ["`\""] = "\"",
            //string: doubleQuote-doubleQuote -> doubleQuote
            ["\"\""] = "\"",
            ["regex"] = "`.{1}"
        });


    public static readonly IReadOnlyDictionary<string, string> SingleQuoteStringEscapeSequence = 
        new ReadOnlyDictionary<string, string>(new OrderedDictionary<string, string>
    {
        //string: SingleQuote -> SingleQuote-SingleQuote
        ["'"] = "''"
    });

    /// <summary>
    /// Splits on \r, \n or \r\n, as StringReader does, so a final line break adds no empty entry.
    /// </summary>
    public static List<string> ReadLines(string text)
    {
        var lines = new List<string>();
        using (StringReader sr = new StringReader(text))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                lines.Add(line);
            }
        }
        return lines;
    }

    public static bool IsInstallPhaseMarkerComment(string line)
    {
        return InstallPhaseMarkerComments.Any(comment => line.IsNotEmpty() && line.Trim().StartsWith(comment));
    }

    public static string FindLine(Func<string, bool> predicate, string textToSearch)
    {
        using (StringReader sr = new StringReader(textToSearch))
        {
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                if (predicate(line))
                    return line;
            }
        }
        return null;
    }

    public static bool HasArg(string textWithArgs, string argName)
    {
        // Argument names include their dash. A name mapped to an empty list, such as a trailing
        // switch, still counts as present.
        return MapArgValues(textWithArgs)[argName] != null;
    }

    public static string FindArgValueAsString(string textWithArgs, string argName)
    {
        return String.Join(" ", FindArgValues(textWithArgs, argName));
    }

    public static string FindArgValue(string textWithArgs, string argName)
    {
        return FindArgValues(textWithArgs, argName).FirstOrDefault();
    }

    public static List<string> FindArgValues(string textWithArgs, string argName)
    {
        return MapArgValues(textWithArgs)[argName] ?? new List<string>();
    }

    public static string EscapeString(string text, string quoteType = null)
    {
        if(text.IsEmpty())
            return text;

        // Any other quote type returns the text unchanged.
        if(quoteType == "\"")
            DoubleQuoteStringEscapeSequence.ForEach(sequence => text = text.Replace(sequence.Key, sequence.Value));
        else if (quoteType == "'")
            SingleQuoteStringEscapeSequence.ForEach(sequence => text = text.Replace(sequence.Key, sequence.Value));

        return text;
    }
    
    /// <summary>
    /// Reverses EscapeString. For double quotes, '``n' is read as a doubled backtick and then 'n',
    /// giving '`n' literally. Unknown pairs such as '`a' just drop the backtick, and a backtick
    /// before a line break is left as is because '.' does not match a newline.
    /// </summary>
    public static string UnEscapeString(string text, string quoteType)
    {
        if(text.IsEmpty())
            return text;

        if(quoteType == "'")
            SingleQuoteStringEscapeSequence.ForEach(sequence => text = text.Replace(sequence.Value, sequence.Key));
        else if(quoteType == "\"")
        {
            // One pass from left to right, so that a doubled backtick is read before the character after it
            text = Regex.Replace(text, DoubleQuoteStringUnEscapeSequence["regex"] + "|\"\"", match =>
                DoubleQuoteStringUnEscapeSequence.TryGetValue(match.Value, out var value) ? value : match.Value.Substring(1));
        }

        return text;
    }

    /// <summary>
    /// The value as a single-quoted PowerShell string.
    /// </summary>
    public static string Quote(string value) => "'" + EscapeString(value ?? string.Empty, "'") + "'";

    public static string EncloseString(string str, string quotes)
    {
        // Empty input comes back without quotes, so an empty value never becomes a pair of quotes.
        return str.IsEmpty() ? str : quotes + str + quotes;
    }

    public static string UnEncloseString(string str)
    {
        if(str.IsEmpty())
            return str;

        // Leading and trailing quotes are checked separately and need not match, so 'abc" loses
        // both ends.
        if(str.StartsWith("\"") || str.StartsWith("'"))
            str = str.RemoveFirst();

        if (str.EndsWith("\"") || str.EndsWith("'"))
            str = str.RemoveLast();

        return str;
    }

    public static string CalculatePadding(int level)
    {
        // Four spaces per level: level 2 gives eight spaces and level 0 an empty string.
        return string.Concat(Enumerable.Repeat("    ", level));
    }

    /// <summary>
    /// Splits on single spaces and collects the words after each '-' word as that name's value.
    /// Words before the first name are ignored. A '-' word inside an open quote stays part of the
    /// value, and a quote counts as closed when the value has as many leading as trailing quote
    /// characters. Example: 'Cmd -Path "C:\a b" -Force' maps -Path to ["C:\a b"] and -Force to an
    /// empty list. A repeated name starts a fresh list, so its last occurrence wins.
    /// </summary>
    private static IDictionary<string, List<string>> MapArgValues(string textWithArgs)
    {
        var parts = textWithArgs.Split(' ');
        var currentKey = string.Empty;
        var dictionary = new SafeKeyAccessDictionary<string, List<string>>();
        var currentValue = string.Empty;
        var quoteSymbol = string.Empty;
        for (var i = 0; i < parts.Length; i++)
        {
            var part = parts[i];
            if (part.StartsWith('-'))
            {
                if (currentKey.IsEmpty())
                {
                    //Current key is empty. Can assign value
                    currentKey = part;
                    dictionary[currentKey] = new List<string>();
                    continue;
                }

                //Can only be key if the value is not enclosed in quote
                bool isKey = true;
                if (quoteSymbol.IsNotEmpty())
                {
                    //This means that the value is enclosed in quote.
                    // Check quote on the currentValue that was consumed till now.
                    int prefixCount = currentValue.TakeWhile(c => c.ToString() == quoteSymbol).Count();
                    int suffixCount = currentValue.Reverse().TakeWhile(c => c.ToString() == quoteSymbol).Count();
                    //This condition checks if the quote is terminated
                    isKey = prefixCount == suffixCount;
                }

                //If it is a key and the properties are complete for the current key. Close this key scan.
                if (isKey)
                {
                    currentValue = currentValue.Trim(' ');
                    // A name directly followed by another name gets an empty string as its value.
                    dictionary[currentKey].Add(currentValue);
                    currentValue = string.Empty;
                    quoteSymbol = string.Empty;
                    currentKey = part;
                    dictionary[currentKey] = new List<string>();
                    continue;
                }
            }

            if (currentKey.IsNotEmpty())
            {
                if (currentValue.IsEmpty())
                {
                    currentValue = part;
                    if (part.StartsWith('"') || part.StartsWith('\''))
                    {
                        quoteSymbol = part[0].ToString();
                    } 

                    continue;
                }

                if (currentValue.IsNotEmpty())
                {
                    currentValue += " ";
                    currentValue += part;
                }
            }
        }

        // The last value is stored only when it is non-empty, so a trailing switch keeps an empty
        // list.
        if (currentKey.IsNotEmpty() && currentValue.IsNotEmpty())
        {
            currentValue = currentValue.Trim(' ');
            dictionary[currentKey].Add(currentValue);
            currentValue = string.Empty;
            quoteSymbol = string.Empty;
        }

        return dictionary;
    }
    
    private static List<string> ParsePowerShellCommandLine(string commandLine)
    {
        List<string> arguments = new List<string>();
        
        if (string.IsNullOrWhiteSpace(commandLine))
        {
            return arguments;
        }
        
        return arguments;
    }

    /// <summary>
    /// The PowerShell syntax errors of a script, one a line ("Line 3: ..."); null when it parses or is empty.
    /// </summary>
    public static string FindSyntaxErrors(string script)
    {
        if (script.IsEmpty())
            return null;

        Parser.ParseInput(script, out _, out ParseError[] errors);
        return errors.Length == 0 ? null : string.Join(Environment.NewLine, errors.Select(e => $"Line {e.Extent.StartLineNumber}: {e.Message}"));
    }
}
