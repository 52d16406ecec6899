/*
 * Runs AppendPrependTextInFile, RemoveAppendPrependTextInFile and ReplaceStringInTextFile on
 * app.ini in the test's folder. Data is a set of '|'-separated key=value pairs, with lines to add
 * or remove joined by "@split@". An unknown encoding, a value other than true or false, or a
 * missing key fails and leaves the file as it was.
 */
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using AppendPrepend = AppendPrependTextInFile.CustomActions;
using ReplaceString = ReplaceStringInTextFile.CustomActions;

namespace Tests.Net48.CustomActions
{
    public class TextFileTests : CaTest
    {
        [Theory]
        [InlineData("true", "xa=1\nb=2\na=1\nc=3")]
        [InlineData("false", "a=1\nc=3\nxa=1\nb=2")]
        public void AppendPrependAddsTheMissingLinesInOrder(string isAppend, string expected)
        {
            var path = Write("app.ini", "xa=1\nb=2");
            // With checkExisting, b=2 is already present and xa=1 is not taken for a=1, so a=1 and
            // c=3 are added in order. Appending gives "xa=1\nb=2\na=1\nc=3", and the second run
            // adds nothing.
            var data = $"path={path}|lines=a=1@split@b=2@split@c=3|checkExisting=true|isAppend={isAppend}|encoding=utf8|isCaseSensitive=true|action=install";

            Assert.Equal(ActionResult.Success, Run(AppendPrepend.AppendPrependTextInFile, data));
            // Each run writes a backup named to the millisecond, so the pause keeps the two names
            // from colliding.
            System.Threading.Thread.Sleep(5); // backups are named to the millisecond
            Assert.Equal(ActionResult.Success, Run(AppendPrepend.AppendPrependTextInFile, data));
            Assert.Equal(expected, File.ReadAllText(path));
            // A backup is made even by the second run, which changes nothing.
            Assert.Equal(2, Directory.GetFiles(Dir, "app.ini_*.bak").Length);
        }

        [Theory]
        [InlineData("ascii", "us-ascii")]
        [InlineData("bigendianunicode", "utf-16BE")]
        [InlineData("unicode", "utf-16")]
        [InlineData("utf32", "utf-32")]
        [InlineData("utf7", "utf-7")]
        [InlineData("utf8", "utf-8")]
        public void AppendPrependWritesTheChosenEncoding(string encoding, string webName)
        {
            var path = Write("app.ini", "a=1");
            var data = $"path={path}|lines=b=2|checkExisting=false|isAppend=true|encoding={encoding}|isCaseSensitive=true|action=install";

            Assert.Equal(ActionResult.Success, Run(AppendPrepend.AppendPrependTextInFile, data));
            // The whole file, including the old line, is rewritten in the chosen encoding and
            // starts with that encoding's preamble.
            var expected = Encoding.GetEncoding(webName);
            Assert.Equal(expected.GetPreamble().Concat(expected.GetBytes("a=1\nb=2")), File.ReadAllBytes(path));
        }

        /// <summary>
        /// Per the rows: case-insensitive A=1 matches the existing a=1, so nothing is added, and
        /// uninstall makes no change. An unknown encoding, empty lines, or a missing
        /// isCaseSensitive each fail.
        /// </summary>
        [Theory]
        [InlineData("lines=A=1|checkExisting=true|isAppend=true|encoding=utf8|isCaseSensitive=false|action=install", ActionResult.Success)]
        [InlineData("lines=A=1|checkExisting=true|isAppend=true|encoding=utf8|isCaseSensitive=true|action=uninstall", ActionResult.Success)]
        [InlineData("lines=x|checkExisting=true|isAppend=true|encoding=latin9|isCaseSensitive=true|action=install", ActionResult.Failure)]
        [InlineData("lines=|checkExisting=true|isAppend=true|encoding=utf8|isCaseSensitive=true|action=install", ActionResult.Failure)]
        [InlineData("lines=x|checkExisting=true|isAppend=true|encoding=utf8|action=install", ActionResult.Failure)]
        public void AppendPrependLeavesTheFileAsItWas(string data, ActionResult expected)
        {
            var path = Write("app.ini", "a=1");

            Assert.Equal(expected, Run(AppendPrepend.AppendPrependTextInFile, $"path={path}|{data}"));
            Assert.Equal("a=1", File.ReadAllText(path));
        }

        [Fact]
        public void AppendPrependFailsOnAMissingFile()
        {
            var data = $"path={F("none.ini")}|lines=x|checkExisting=true|isAppend=true|encoding=utf8|isCaseSensitive=true|action=install";

            Assert.Equal(ActionResult.Failure, Run(AppendPrepend.AppendPrependTextInFile, data));
            // The failure is logged with a line ending in "could not be found.".
            Assert.Contains(Session.LogLines, l => l.EndsWith("could not be found."));
        }

        /// <summary>
        /// Per the rows: case-insensitive removal deletes a=1 and B=2 and leaves "keep\n", while
        /// case-sensitive removal deletes only a=1. action=install leaves the file alone. Only
        /// whole lines match, so xa=1 and b=2=x stay.
        /// </summary>
        [Theory]
        [InlineData("false", "uninstall", "keep\n")]
        [InlineData("true", "uninstall", "keep\nB=2")]
        [InlineData("true", "install", "a=1\nkeep\nB=2")]
        [InlineData("false", "uninstall", "xa=1\nb=2=x\nkeep", "xa=1\na=1\nb=2=x\nkeep")]
        public void RemoveAppendPrependRemovesTheLines(string isCaseSensitive, string action, string expected, string text = "a=1\nkeep\nB=2")
        {
            var path = Write("app.ini", text);
            var data = $"path={path}|lines=a=1@split@b=2|encoding=utf8|isCaseSensitive={isCaseSensitive}|action={action}";

            Assert.Equal(ActionResult.Success, Run(AppendPrepend.RemoveAppendPrependTextInFile, data));
            Assert.Equal(expected, File.ReadAllText(path));
        }

        /// <summary>
        /// Per the rows: case-insensitive "old" matches "OLD". The regex row turns port=80 into
        /// port=880 through the $1 group, and an empty newValue deletes the match. "yes", latin9 or
        /// a missing isCaseSensitive each fail.
        /// </summary>
        [Theory]
        [InlineData("old|newValue=new|useRegex=false|encoding=utf8|isCaseSensitive=false", ActionResult.Success, "Server=new\nport=80")]
        [InlineData("old|newValue=new|useRegex=false|encoding=utf8|isCaseSensitive=true", ActionResult.Success, "Server=OLD\nport=80")]
        [InlineData(@"port=(\d+)|newValue=port=8$1|useRegex=true|encoding=utf8|isCaseSensitive=true", ActionResult.Success, "Server=OLD\nport=880")]
        [InlineData("OLD|newValue=|useRegex=false|encoding=ascii|isCaseSensitive=true", ActionResult.Success, "Server=\nport=80")]
        [InlineData("old|newValue=new|useRegex=yes|encoding=utf8|isCaseSensitive=false", ActionResult.Failure, "Server=OLD\nport=80")]
        [InlineData("old|newValue=new|useRegex=false|encoding=latin9|isCaseSensitive=false", ActionResult.Failure, "Server=OLD\nport=80")]
        [InlineData("old|newValue=new|useRegex=false|encoding=utf8", ActionResult.Failure, "Server=OLD\nport=80")]
        public void ReplaceStringInTextFileReplaces(string data, ActionResult expected, string text)
        {
            var path = Write("app.ini", "Server=OLD\nport=80");

            // Each row's data begins with the value for oldValue, so the key is placed in front of
            // it here.
            Assert.Equal(expected, Run(ReplaceString.ReplaceStringInTextFile, $"path={path}|oldValue={data}"));
            Assert.Equal(text, File.ReadAllText(path));
        }

        [Fact]
        public void ReplaceStringInTextFileFailsOnAMissingFile()
        {
            var data = $"path={F("none.ini")}|oldValue=a|newValue=b|useRegex=false|encoding=utf8|isCaseSensitive=true";

            Assert.Equal(ActionResult.Failure, Run(ReplaceString.ReplaceStringInTextFile, data));
            // A missing file fails, and the action does not create it.
            Assert.False(File.Exists(F("none.ini")));
        }
    }
}
