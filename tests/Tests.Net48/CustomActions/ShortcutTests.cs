/*
 * Saves a shortcut with the WSH COM library, runs FixShortcutWorkingDirectory on it, and reopens
 * it to confirm that only the working directory changed. For a shortcut that does not exist, the
 * result depends on the data, and the action must not create the file.
 */
using IWshRuntimeLibrary;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using Fix = FixShortcutWorkingDirectory.CustomActions;

namespace Tests.Net48.CustomActions
{
    public class ShortcutTests : CaTest
    {
        [Fact]
        public void FixShortcutWorkingDirectorySetsItInTheShortcut()
        {
            var link = (IWshShortcut)new WshShell().CreateShortcut(F("App.lnk"));
            link.TargetPath = @"C:\Program Files\App\app.exe";
            link.Arguments = "/quiet";
            link.Save();

            // CreateShortcut on an existing path loads the saved file, so the reopened object
            // reflects what the action wrote.
            Assert.Equal(ActionResult.Success, Run(Fix.FixShortcutWorkingDirectory, $@"path={F("App.lnk")}|workingDirectory=C:\Program Files\App"));
            var fixedLink = (IWshShortcut)new WshShell().CreateShortcut(F("App.lnk"));
            Assert.Equal(@"C:\Program Files\App", fixedLink.WorkingDirectory);
            Assert.Equal(@"C:\Program Files\App\app.exe", fixedLink.TargetPath);
            Assert.Equal("/quiet", fixedLink.Arguments);
        }

        /// <summary>
        /// A missing shortcut is skipped with Success when a working directory is given. An empty
        /// or absent workingDirectory fails.
        /// </summary>
        [Theory]
        [InlineData("path=none.lnk|workingDirectory=C:\\App", ActionResult.Success)]
        [InlineData("path=none.lnk|workingDirectory=", ActionResult.Failure)]
        [InlineData("path=none.lnk", ActionResult.Failure)]
        public void FixShortcutWorkingDirectoryLeavesAMissingShortcut(string data, ActionResult expected)
        {
            Assert.Equal(expected, Run(Fix.FixShortcutWorkingDirectory, data.Replace("none.lnk", F("none.lnk"))));
            Assert.False(System.IO.File.Exists(F("none.lnk")));
        }
    }
}
