/*
 * Implements two Windows Installer custom actions that edit a text file in place: one adds lines
 * at the start or end of the file, and the other deletes lines from it. Both read their settings
 * from the session's CustomActionData as pipe-separated key=value fields in a fixed order. Each
 * copies the file to a timestamped backup, rewrites the whole file with a named encoding and logs
 * every step to the installer session. Any exception is logged and turned into a failure result.
 * Shared helpers check for empty strings, make the backup and map encoding names to Encoding
 * objects, and a separate replace helper works on plain strings.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace AppendPrependTextInFile
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult AppendPrependTextInFile(Session session)
        {
            session.Log("Begin AppendPrependTextInFile");

            try
            {
                string data = session.CustomActionData.ToString();
                // Fields are separated by '|', so a path or line that contains '|' produces extra
                // fields and fails the count check below.
                var dataArray = data.Split('|');

                // Exactly seven fields are required, and each key must sit at its fixed position,
                // because each field is split only on the key expected there.
                if (dataArray.Length == 7)
                {
                    // PARSE DATA

                    string path = Regex.Split(dataArray[0], "path=", RegexOptions.IgnoreCase)[1];
                    // Splitting "lines=A@split@B" on the key gives ["", "A@split@B"], so element 1
                    // is the value. A field without its key yields a one-element array, the index
                    // throws, and the catch block returns Failure.
                    string lines = Regex.Split(dataArray[1], "lines=", RegexOptions.IgnoreCase)[1];
                    string checkExisting = Regex.Split(dataArray[2], "checkExisting=", RegexOptions.IgnoreCase)[1];
                    string isAppend = Regex.Split(dataArray[3], "isAppend=", RegexOptions.IgnoreCase)[1];
                    string encoding = Regex.Split(dataArray[4], "encoding=", RegexOptions.IgnoreCase)[1];
                    string isCaseSensitive = Regex.Split(dataArray[5], "isCaseSensitive=", RegexOptions.IgnoreCase)[1];
                    string action = Regex.Split(dataArray[6], "action=", RegexOptions.IgnoreCase)[1];

                    // Any empty value fails the action. A non-empty action other than install
                    // (matched ignoring case) skips the edit and still reaches Success.
                    if (IsNotEmpty(path) && IsNotEmpty(lines) && IsNotEmpty(isAppend) && IsNotEmpty(checkExisting) && IsNotEmpty(encoding) && IsNotEmpty(isCaseSensitive) && IsNotEmpty(action))
                    {
                        // INSTALL
                        if (string.Equals(action, "install", StringComparison.OrdinalIgnoreCase))
                        {
                            // A missing target file is a failure; the file is not created.
                            if (File.Exists(path))
                            {
                                //backup file
                                BackupFile(path, session);

                                // The backup is already written before reading, so every later
                                // failure leaves both the untouched file and its copy.
                                string oldContents = File.ReadAllText(path);

                                // A file ending in a newline keeps a final empty element. With
                                // "\r\n" as the newline, "a\r\nb\r\n" becomes ["a","b",""], so an
                                // appended "c" is joined as "a\r\nb\r\n\r\nc".
                                var oldContentsArray = oldContents.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                                // The @split@ delimiter is matched ignoring case, so @SPLIT@ also
                                // separates lines.
                                var linesArray = Regex.Split(lines, "@split@", RegexOptions.IgnoreCase);

                                // Only the text "true", in any case, turns these on; any other
                                // value means off.
                                var isCheckingExisting = string.Equals(checkExisting, "true", StringComparison.OrdinalIgnoreCase);
                                var isAppendingData = string.Equals(isAppend, "true", StringComparison.OrdinalIgnoreCase);

                                StringComparison comp;
                                RegexOptions regOptions;

                                // Case sensitivity affects the regular expression used by the
                                // existing-line check.
                                if (string.Equals(isCaseSensitive, "true", StringComparison.OrdinalIgnoreCase))
                                {
                                    comp = StringComparison.Ordinal;
                                    regOptions = RegexOptions.None;
                                }
                                else
                                {
                                    comp = StringComparison.OrdinalIgnoreCase;
                                    regOptions = RegexOptions.IgnoreCase;
                                }



                                // Starts as a copy of the original lines, so inserts and appends
                                // never alter oldContentsArray, which the existence check keeps
                                // reading.
                                var updatedContents = new List<string>(); // will contain the new file contents

                                foreach (var item in oldContentsArray)
                                {
                                    updatedContents.Add(item);
                                }

                                // For lines "A@split@B" prepended, A goes to index 0 and B to
                                // index 1. The result is A, B, then the old contents, rather than
                                // B, A.
                                var prependAt = 0; // keeps prepended lines in the given order
                                foreach (var line in linesArray)
                                {
                                    // Empty segments, such as one left by a trailing @split@, are
                                    // skipped.
                                    if (IsNotEmpty(line))
                                    {
                                        var lineExists = false;

                                        // see if lines already exist, if not we'll want to add new one
                                        if (isCheckingExisting)
                                        {
                                            // The line is escaped so its characters match
                                            // literally. The anchors require the whole line to
                                            // match, allowing an optional trailing carriage
                                            // return, so "foo" does not match "foobar".
                                            var regEx = new Regex("^" + Regex.Escape(line) + @"(\r)?$", regOptions);
                                            // Only the original contents are searched, so the same
                                            // line listed twice in the lines field is added twice.
                                            var lineExistsInFile = oldContentsArray.Where(x => regEx.IsMatch(x)).FirstOrDefault();

                                            if (lineExistsInFile != null)
                                            {
                                                lineExists = true;
                                                session.Log("Existing line \"" + line + "\" found. Will not be added");
                                            }
                                        }

                                        if (!lineExists)
                                        {
                                            // isAppend is checked again for "false", and any other
                                            // value fails the action. That check runs only once
                                            // some line actually needs adding, so an unparsable
                                            // value passes when every line already exists.
                                            if (isAppendingData)
                                            {
                                                // append
                                                updatedContents.Add(line);

                                                session.Log("Appending line \"" + line + "\" to \"" + path + "\"");
                                            }
                                            else if (string.Equals(isAppend, "false", StringComparison.OrdinalIgnoreCase))
                                            {
                                                // prepend
                                                updatedContents.Insert(prependAt++, line);


                                                session.Log("Prepending line \"" + line + "\" to \"" + path + "\"");
                                            }
                                            else
                                            {
                                                session.Log("Location paramerer with value \"" + isAppend + "\" could not be parsed.");
                                                return ActionResult.Failure;
                                            }
                                        }
                                    }
                                }

                                // join list that contains old contents + additional data (if any)
                                oldContents = string.Join(Environment.NewLine, updatedContents);


                                Encoding formatToWrite;
                                // The encoding name is lower-cased before lookup, so "UTF8" and
                                // "utf8" both work. A name missing from the table fails after the
                                // backup but before the file is written.
                                if (EncodingMapping.TryGetValue(encoding.ToLower(), out formatToWrite))
                                {
                                    File.WriteAllText(path, oldContents, formatToWrite);
                                    session.Log("Writing file to \"" + path + "\"");
                                }
                                else
                                {
                                    session.Log("Encoding value \"" + encoding + "\" could not be parsed.");
                                    return ActionResult.Failure;
                                }
                            }
                            else
                            {
                                session.Log("\"" + path + "\" could not be found.");
                                return ActionResult.Failure;
                            }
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
                    session.Log("Incorrect number of parameters " + data);
                    return ActionResult.Failure;
                }
            }
            catch (Exception exception)
            {
                session.Log("Error occurred in AppendPrependTextInFile: " + exception.Message);
                return ActionResult.Failure;
            }

            // Also reached when the action is not install, so Success does not mean the file
            // changed.
            session.Log("End AppendPrependTextInFile");
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult RemoveAppendPrependTextInFile(Session session)
        {
            session.Log("Begin RemoveAppendPrependTextInFile");

            try
            {
                string data = session.CustomActionData.ToString();
                var dataArray = data.Split('|');

                // Five fields are required here; checkExisting and isAppend are not part of this
                // layout.
                if (dataArray.Length == 5)
                {
                    // PARSE DATA

                    string path = Regex.Split(dataArray[0], "path=", RegexOptions.IgnoreCase)[1];
                    string lines = Regex.Split(dataArray[1], "lines=", RegexOptions.IgnoreCase)[1];
                    string encoding = Regex.Split(dataArray[2], "encoding=", RegexOptions.IgnoreCase)[1];
                    string isCaseSensitive = Regex.Split(dataArray[3], "isCaseSensitive=", RegexOptions.IgnoreCase)[1];
                    string action = Regex.Split(dataArray[4], "action=", RegexOptions.IgnoreCase)[1];

                    // Unlike the install action, empty values are not reported. The method falls
                    // through to Success without editing the file, as it also does for any action
                    // other than uninstall.
                    if (IsNotEmpty(path) && IsNotEmpty(lines) && IsNotEmpty(encoding) && IsNotEmpty(isCaseSensitive) && IsNotEmpty(action))
                    {
                        // REMOVE
                        if (string.Equals(action, "uninstall", StringComparison.OrdinalIgnoreCase))
                        {
                            //backup file
                            BackupFile(path, session);

                            // There is no existence check. A missing file makes the backup copy
                            // throw, and the catch block returns Failure.
                            string oldContents = File.ReadAllText(path);

                            var linesArray = Regex.Split(lines, "@split@", RegexOptions.IgnoreCase);

                            RegexOptions regOptions;
                            if (string.Equals(isCaseSensitive, "true", StringComparison.OrdinalIgnoreCase))
                            {
                                // Multiline lets ^ and $ match at every line boundary instead of
                                // only at the ends of the whole text.
                                regOptions = RegexOptions.Multiline;
                            }
                            else
                            {
                                regOptions = RegexOptions.Multiline | RegexOptions.IgnoreCase;
                            }

                            foreach (var line in linesArray)
                            {
                                if (IsNotEmpty(line))
                                {
                                    // Each match removes the line together with the newline after
                                    // it. For "x\r\nfoo\r\ny" and line "foo" the result is
                                    // "x\r\ny", while a final "foo" with no newline leaves
                                    // "x\r\n". Longer lines such as "foobar" are kept.
                                    oldContents = Regex.Replace(oldContents, "^" + Regex.Escape(line) + "(" + Regex.Escape(Environment.NewLine) + "|$)", string.Empty, regOptions);

                                    session.Log("Removing line \"" + line + "\"");
                                }
                            }

                            // An unknown encoding name fails after the backup, and the original
                            // file stays as it was.
                            Encoding formatToWrite;
                            if (EncodingMapping.TryGetValue(encoding.ToLower(), out formatToWrite))
                            {
                                File.WriteAllText(path, oldContents, formatToWrite);
                            }
                            else
                            {
                                session.Log("Encoding value \"" + encoding + "\" could not be parsed.");
                                return ActionResult.Failure;
                            }
                        }
                    }
                }
                else
                {
                    session.Log("Incorrect number of parameters " + data);
                    return ActionResult.Failure;
                }
            }
            catch (Exception exception)
            {
                session.Log("Error occurred in RemoveAppendPrependTextInFile: " + exception.Message);
                return ActionResult.Failure;
            }

            session.Log("End RemoveAppendPrependTextInFile");
            return ActionResult.Success;
        }

        /// <summary>
        /// Returns false only for null or the empty string; whitespace such as " " counts as a
        /// value.
        /// </summary>
        public static bool IsNotEmpty(string stringValue)
        {
            if (stringValue != null && stringValue != string.Empty)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies the file next to itself with the local time, down to the millisecond, appended to
        /// the name. For example, "x.config" becomes "x.config_yyyy-MM-dd_HH-mm-ss-fff.bak" with
        /// the digits filled in.
        /// </summary>
        private static void BackupFile(string path, Session session)
        {
            DateTime now = DateTime.Now;
            string date = now.ToString("yyyy-MM-dd_HH-mm-ss-fff");

            string backupPath = path + "_" + date + ".bak";

            session.Log("Writing file to \"" + path + "\"");
            // File.Copy without an overwrite flag throws if the backup name already exists or if
            // the source file is missing.
            File.Copy(path, backupPath);
        }

        /// <summary>
        /// Keys are lower case because both actions lower-case the encoding field before lookup;
        /// the field must be one of these seven names.
        /// </summary>
        private static readonly Dictionary<string, Encoding> EncodingMapping = new Dictionary<string, Encoding>
        {
            {"ascii", Encoding.ASCII},
            {"bigendianunicode", Encoding.BigEndianUnicode},
            {"default", Encoding.Default},
            {"unicode", Encoding.Unicode},
            {"utf32", Encoding.UTF32},
            {"utf7", Encoding.UTF7},
            {"utf8", Encoding.UTF8}
        };



        // Case-insensitive replace
        public static string Replace(string str, string oldValue, string newValue, StringComparison comparisonType)
        {
            // Replaces every occurrence of oldValue using the given comparison, scanning left to
            // right and never rescanning inserted text. An empty str is returned as it is even
            // when oldValue is null, because the str length check comes first.
            if (str == null)
            {
                throw new ArgumentNullException("str");
            }
            if (str.Length == 0)
            {
                return str;
            }
            if (oldValue == null)
            {
                throw new ArgumentNullException("oldValue");
            }
            if (oldValue.Length == 0)
            {
                throw new ArgumentException("String cannot be of zero length.");
            }

            // This way the initial capacity of the StringBuilder is set and there won't be a need for reallocation inside.
            StringBuilder result = new StringBuilder(str.Length);

            // A null or empty newValue turns the replace into a deletion.
            bool isReplacementNullOrEmpty = string.IsNullOrEmpty(newValue);

            int foundAt;
            int startSearchFromIndex = 0;
            // Tracing Replace("aXbx", "x", "-", OrdinalIgnoreCase): a match at 1 appends "a" and
            // "-", and the next search starts at 2. A match at 3 appends "b" and "-", and the
            // start index 4 equals the length, so "a-b-" is returned.
            while ((foundAt = str.IndexOf(oldValue, startSearchFromIndex, comparisonType)) != -1)
            {
                // Append all characters until the found replacement.
                int charsUntilReplacement = foundAt - startSearchFromIndex;
                bool isNothingToAppend = charsUntilReplacement == 0;
                if (!isNothingToAppend)
                {
                    result.Append(str, startSearchFromIndex, charsUntilReplacement);
                }

                // Process the replacement.
                if (!isReplacementNullOrEmpty)
                {
                    result.Append(newValue);
                }

                // Prepare start index for next search.
                startSearchFromIndex = foundAt + oldValue.Length;
                if (startSearchFromIndex == str.Length)
                {
                    // It is at the end of the input string: no need to append/process anything anymore.
                    return result.ToString();
                }
            }

            // Append what is left to append.
            int charsUntilStringEnd = str.Length - startSearchFromIndex;
            // After the last match, the tail from the search start to the end is copied; with no
            // match at all, this is the whole string.
            result.Append(str, startSearchFromIndex, charsUntilStringEnd);

            return result.ToString();
        }
    }
}
