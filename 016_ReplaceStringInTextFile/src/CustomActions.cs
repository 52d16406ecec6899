/*
 * A Windows Installer custom action that rewrites a text file in place. It reads six
 * pipe-separated key=value parameters from CustomActionData and checks them. It then replaces text
 * in one of two ways: a regular expression applied line by line, or a literal search that honours
 * case sensitivity. The result is written back in a named encoding looked up in a static table.
 * Each failure path logs to the session and returns Failure, and exceptions inside the try block
 * are caught and logged the same way.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace ReplaceStringInTextFile
{
    public class CustomActions
    {
        /// <summary>
        /// Keys are lowercase because the lookup lowercases the supplied name first, so "UTF8" and
        /// "utf8" both map to Encoding.UTF8. An unknown name fails the action after the replacement
        /// is computed but before anything is written.
        /// </summary>
        private readonly static Dictionary<string, Encoding> EncodingMapping = new Dictionary<string, Encoding>()
        {
            { "ascii", Encoding.ASCII },
            { "bigendianunicode", Encoding.BigEndianUnicode },
            { "default", Encoding.Default },
            { "unicode", Encoding.Unicode },
            { "utf32", Encoding.UTF32 },
            { "utf7", Encoding.UTF7 },
            { "utf8", Encoding.UTF8 }
        };

        [CustomAction]
        public static ActionResult ReplaceStringInTextFile(Session session)
        {
            session.Log("Begin ReplaceStringInTextFile");

            try
            {
                System.StringComparison stringComparison;
                RegexOptions regexOptions;
                string customActionData = session.CustomActionData.ToString();
                // Parameter order is fixed: path, oldValue, newValue, useRegex, encoding,
                // isCaseSensitive. A value that itself contains '|' produces extra segments and
                // fails the six-parameter check.
                string[] parameters = customActionData.Split(new char[] { '|' });

                if (parameters.Length == 6)
                {
                    // Each segment is split on its key ignoring case, and element [1] is the text
                    // after the key, so "PATH=C:\a.txt" yields "C:\a.txt". A segment without its
                    // key gives a one-element array, and indexing [1] throws into the catch block.
                    string filePath = Regex.Split(parameters[0], "path=", RegexOptions.IgnoreCase)[1]; // Should be path.
                    string oldValue = Regex.Split(parameters[1], "oldValue=", RegexOptions.IgnoreCase)[1]; // Should be oldValue.
                    string newValue = Regex.Split(parameters[2], "newValue=", RegexOptions.IgnoreCase)[1]; // Should be newValue.
                    string useRegex = Regex.Split(parameters[3], "useRegex=", RegexOptions.IgnoreCase)[1]; // Should be useRegex.
                    string enc = Regex.Split(parameters[4], "encoding=", RegexOptions.IgnoreCase)[1]; // Should be encoding.
                    string caseSensitive = Regex.Split(parameters[5], "isCaseSensitive=", RegexOptions.IgnoreCase)[1]; // Should be isCaseSensitive.

                    // newValue is only null-checked, so an empty replacement is allowed and
                    // deletes the matches. The other five values must be non-empty.
                    if (IsNotEmpty(filePath)
                        && IsNotEmpty(oldValue)
                        && newValue != null
                        && IsNotEmpty(useRegex)
                        && IsNotEmpty(enc)
                        && IsNotEmpty(caseSensitive))
                    {
                        if (File.Exists(filePath))
                        {
                            string result = File.ReadAllText(filePath);

                            // Only "true" in any letter case enables case sensitivity. Any other
                            // text, typos included, means case-insensitive matching in both modes,
                            // unlike useRegex, which rejects values other than true or false.
                            if (string.Equals(caseSensitive, "true", System.StringComparison.OrdinalIgnoreCase))
                            {
                                stringComparison = System.StringComparison.Ordinal;
                                regexOptions = RegexOptions.None;
                            }
                            else
                            {
                                stringComparison = System.StringComparison.OrdinalIgnoreCase;
                                regexOptions = RegexOptions.IgnoreCase;
                            }

                            if (string.Equals(useRegex, "true", System.StringComparison.OrdinalIgnoreCase))
                            {
                                Regex r = new Regex(oldValue, regexOptions);
                                // Splitting on Environment.NewLine feeds the regex one line at a
                                // time, so a pattern cannot match across line breaks. Rejoining
                                // with the same separator restores those breaks, and lines
                                // separated by anything else stay together in one piece.
                                string[] lines = result.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                                List<string> resultLines = new List<string>();

                                for (int i = 0; i < lines.Length; i++)
                                {
                                    // newValue is used as a Regex replacement pattern, so tokens
                                    // such as $1 insert captured groups rather than literal text.
                                    resultLines.Add(r.Replace(lines[i], newValue));
                                }

                                result = string.Join(Environment.NewLine, resultLines);
                            }
                            else if (string.Equals(useRegex, "false", System.StringComparison.OrdinalIgnoreCase))
                            {
                                // Literal mode works on the whole file text at once, so oldValue
                                // may span line breaks here.
                                result = Replace(result, oldValue, newValue, stringComparison);
                            }
                            else
                            {
                                session.Log("useRegex value could not be parsed.");
                                // Returning before the write step leaves the file untouched.
                                return ActionResult.Failure;
                            }

                            Encoding encoding;
                            if (EncodingMapping.TryGetValue(enc.ToLower(), out encoding))
                            {
                                File.WriteAllText(filePath, result, encoding);
                            }
                            else
                            {
                                session.Log($"Encoding value \"{enc}\" could not be parsed.");
                                return ActionResult.Failure;
                            }
                        }
                        else
                        {
                            session.Log($"\"{filePath}\" could not be found.");
                            return ActionResult.Failure;
                        }
                    }
                    else
                    {
                        session.Log("Parameters could not be parsed.");
                        return ActionResult.Failure;
                    }
                }
                else
                {
                    session.Log("Incorrect number of parameters " + customActionData);
                    return ActionResult.Failure;
                }
            }
            catch (Exception e)
            {
                // Invalid regex patterns, file access errors and malformed parameter segments all
                // end here with only the message logged.
                session.Log($"Error occurred in ReplaceStringInTextFile: {e.Message}");
                return ActionResult.Failure;
            }

            session.Log("End ReplaceStringInTextFile");
            return ActionResult.Success;
        }

        /// <summary>
        /// Behaves like !string.IsNullOrEmpty.
        /// </summary>
        public static bool IsNotEmpty(string stringValue)
        {
            if (stringValue != null && stringValue != string.Empty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Scans left to right with IndexOf using comparisonType, copying each unmatched span and
        /// then the replacement into a builder. The search resumes just past each match, so matches
        /// never overlap and inserted text is never rescanned. Example: str "aXbxc", oldValue "x",
        /// newValue "-", OrdinalIgnoreCase finds index 1, appends "a-", resumes at 2; it finds 3,
        /// appends "b-", resumes at 4; no further match, so it appends "c" and returns "a-b-c".
        /// </summary>
        public static string Replace(string str, string oldValue, string newValue, System.StringComparison comparisonType)
        {
            // Check inputs.
            if (str == null)
            {
                // Same as original .NET C# string.Replace behavior.
                throw new ArgumentNullException("str");
            }
            // This check comes before the oldValue checks, so an empty str is returned even when
            // oldValue is null or empty.
            if (str.Length == 0)
            {
                // Same as original .NET C# string.Replace behavior.
                return str;
            }
            if (oldValue == null)
            {
                // Same as original .NET C# string.Replace behavior.
                throw new ArgumentNullException("oldValue");
            }
            if (oldValue.Length == 0)
            {
                // Same as original .NET C# string.Replace behavior.
                throw new ArgumentException("String cannot be of zero length.");
            }

            // Prepare string builder for storing the processed string.
            StringBuilder resultStringBuilder = new StringBuilder(str.Length);

            // Analyze the replacement: replace or remove.
            bool isReplacementNullOrEmpty = string.IsNullOrEmpty(newValue);

            // Replace all values. 
            const int valueNotFound = -1;
            int foundAt;
            int startSearchFromIndex = 0;
            while ((foundAt = str.IndexOf(oldValue, startSearchFromIndex, comparisonType)) != valueNotFound)
            {
                // Append all characters until the found replacement.
                int charsUntilReplacement = foundAt - startSearchFromIndex;
                bool isNothingToAppend = charsUntilReplacement == 0;
                if (!isNothingToAppend)
                    resultStringBuilder.Append(str, startSearchFromIndex, charsUntilReplacement);

                // Process the replacement.
                if (!isReplacementNullOrEmpty)
                    resultStringBuilder.Append(newValue);


                // Prepare start index for the next search.
                startSearchFromIndex = foundAt + oldValue.Length;
                // A match ending exactly at the last character leaves nothing to append, so the
                // builder already holds the full result.
                if (startSearchFromIndex == str.Length)
                {
                    // It is end of the input string: no more space for the next search.
                    // The input string ends with a value that has already been replaced. 
                    // Therefore, the string builder with the result is complete and no further action is required.
                    return resultStringBuilder.ToString();
                }
            }

            // Append the last part of the input string.
            int charsUntilStringEnd = str.Length - startSearchFromIndex;
            // With no match at all, startSearchFromIndex is still 0 and the whole input is copied
            // unchanged.
            resultStringBuilder.Append(str, startSearchFromIndex, charsUntilStringEnd);

            return resultStringBuilder.ToString();
        }
    }
}
