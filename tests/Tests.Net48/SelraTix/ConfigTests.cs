/*
 * Checks that AppSettingsConfig layers user settings over a defaults document and that saved
 * values reload. The defaults use the array-of-key-value XML form of the DataContract serializer,
 * with typed values. Settings passes those defaults as UTF-8 bytes, along with a user file path
 * inside a fresh temp folder. Its properties read and write through Get and Set, which are keyed
 * by property name or, for Day, by an explicit key.
 */
using System;
using System.IO;
using System.Text;
using SelraTix.Commons.Config;
using Xunit;

namespace Tests.SelraTix
{
    public class ConfigTests
    {
        private const string Defaults = "<ArrayOfKeyValueOfstringanyType xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:x=\"http://www.w3.org/2001/XMLSchema\">"
            + "<KeyValueOfstringanyType><Key>WorkingDir</Key><Value i:type=\"x:string\">C:\\Work</Value></KeyValueOfstringanyType>"
            + "<KeyValueOfstringanyType><Key>CabSize</Key><Value i:type=\"x:int\">300</Value></KeyValueOfstringanyType>"
            + "</ArrayOfKeyValueOfstringanyType>";

        private class Settings : AppSettingsConfig
        {
            public Settings(string userPath) : base(Encoding.UTF8.GetBytes(Defaults), "none.config", userPath, typeof(DayOfWeek))
            {
            }

            public string WorkingDir { get => Get<string>(); set => Set(value); }
            public int CabSize { get => Get<int>(); set => Set(value); }
            /// <summary>
            /// This nullable enum is stored under the key "DayOfWeek" rather than the property
            /// name, and the defaults hold no entry for it.
            /// </summary>
            public DayOfWeek? Day { get => Get<DayOfWeek?>("DayOfWeek"); set => Set("DayOfWeek", value); }
        }

        [Fact]
        public void UserSettingsOverDefaultsSurviveSaving()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "user.config");
            var settings = new Settings(path);
            Assert.Equal(@"C:\Work", settings.WorkingDir);
            settings.CabSize = 42;
            settings.Day = DayOfWeek.Friday;
            settings.Save();

            // A second instance on the same path reads the saved file, so CabSize 42 and Friday
            // come from it while WorkingDir still comes from the defaults.
            var reloaded = new Settings(path);
            Assert.Equal(42, reloaded.CabSize);
            Assert.Equal(DayOfWeek.Friday, reloaded.Day);
            Assert.Equal(@"C:\Work", reloaded.WorkingDir);
            Directory.Delete(Path.GetDirectoryName(path), true);
        }
    }
}
