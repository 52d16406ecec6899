/*
 * Runs CopyToUserProfile and RemoveFromUserProfile against profiles created under a temporary
 * SYSTEMDRIVE, then uses ProfilesWith to report which of the three profiles hold a given path.
 * Public has no NTUSER.DAT, and in every row it never receives a copy and never loses anything.
 */
using System.Diagnostics;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Xunit;
using Copy = CopyToUserProfile.CustomAction;
using Remove = RemoveFromUserProfile.CustomAction;

namespace Tests.Net48.CustomActions
{
    public class ProfileTests : EnvCaTest
    {
        [Fact]
        public void CopyToUserProfileCopiesToEveryProfile()
        {
            MakeProfiles();
            Directory.CreateDirectory(F("src/sub"));
            File.WriteAllText(F("src/sub/f.txt"), "new");
            File.WriteAllText(F("one.txt"), "one");

            // A directory source is copied as a subfolder named after itself under the
            // destination. A file source with an empty destination lands in the profile's root.
            Assert.Equal(ActionResult.Success, Run(Copy.CopyToUserProfile, $@"source={F("src")}|destination=AppData\Roaming\App|replace=false"));
            Assert.Equal(ActionResult.Success, Run(Copy.CopyToUserProfile, $"source={F("one.txt")}|destination=|replace=false"));
            // Public has no NTUSER.DAT, so it gets no copy.
            Assert.Equal(new[] { "alice", "Default" }, ProfilesWith("AppData/Roaming/App/src/sub/f.txt"));
            Assert.Equal(new[] { "alice", "Default" }, ProfilesWith("one.txt"));
        }

        /// <summary>
        /// Only "true" and "false" are accepted for replace. With "yes" the action fails and the
        /// old text stays.
        /// </summary>
        [Theory]
        [InlineData("false", ActionResult.Success, "old")]
        [InlineData("true", ActionResult.Success, "new")]
        [InlineData("yes", ActionResult.Failure, "old")]
        public void CopyToUserProfileReplacesOnlyWhenAsked(string replace, ActionResult expected, string text)
        {
            MakeProfiles();
            File.WriteAllText(Path.Combine(Dir, "Users", "alice", "f.txt"), "old");

            Assert.Equal(expected, Run(Copy.CopyToUserProfile, $"source={Write("f.txt", "new")}|destination=|replace={replace}"));
            Assert.Equal(text, File.ReadAllText(Path.Combine(Dir, "Users", "alice", "f.txt")));
        }

        [Theory]
        [InlineData("source=missing|destination=|replace=true")]
        [InlineData("source=missing|replace=true")]
        public void CopyToUserProfileFailsOnBadData(string data)
        {
            MakeProfiles();

            Assert.Equal(ActionResult.Failure, Run(Copy.CopyToUserProfile, data.Replace("missing", F("missing"))));
        }

        /// <summary>
        /// The flags after the path select profiles, without regard to case. "users" alone removes
        /// only from the ordinary user profile, "default" alone only from Default, and both, like
        /// no flag at all, remove from both.
        /// </summary>
        [Theory]
        [InlineData(@"\cfg", ActionResult.Success, new[] { "Public" })]
        [InlineData("cfg|Users", ActionResult.Success, new[] { "Default", "Public" })]
        [InlineData("cfg|default", ActionResult.Success, new[] { "alice", "Public" })]
        [InlineData("cfg|users|default", ActionResult.Success, new[] { "Public" })]
        [InlineData(@"AppData\Roaming\", ActionResult.Failure, new[] { "alice", "Default", "Public" })]
        [InlineData("", ActionResult.Failure, new[] { "alice", "Default", "Public" })]
        [InlineData("|users", ActionResult.Failure, new[] { "alice", "Default", "Public" })]
        public void RemoveFromUserProfileRemovesFromTheChosenProfiles(string data, ActionResult expected, string[] left)
        {
            MakeProfiles("cfg");
            // Every profile holds both cfg and AppData/Roaming, so each row can check whichever
            // path it targets.
            MakeProfiles("AppData/Roaming");

            Assert.Equal(expected, Run(Remove.RemoveFromUserProfile, data));
            Assert.Equal(left, ProfilesWith(data.StartsWith("App") ? "AppData/Roaming" : "cfg"));
        }

        [Fact]
        public void RemoveFromUserProfileRemovesALinkedFolderButNotItsTarget()
        {
            MakeProfiles("cfg");
            Directory.CreateDirectory(F("target"));
            // A symbolic link to a folder outside the profiles is placed inside cfg. Removal must
            // delete the link but leave the folder it points to.
            using (var ln = Process.Start("ln", $"-s \"{F("target")}\" \"{Path.Combine(Dir, "Users", "alice", "cfg", "link")}\"")) ln.WaitForExit();

            Assert.Equal(ActionResult.Success, Run(Remove.RemoveFromUserProfile, "cfg"));
            Assert.Equal(new[] { "Public" }, ProfilesWith("cfg"));
            Assert.True(Directory.Exists(F("target")));
        }
    }
}
