using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SelraTix.Commons.Config
{
    /// <summary>
    /// Named settings in three layers: the defaults given as bytes, the application's file
    /// (fileName in the program's folder) over them, and the user's file (userPath, with
    /// %VARIABLES%) over both; only the user's layer is changed and saved.
    /// Each layer is a Dictionary&lt;string, object&gt; written by DataContractSerializer:
    /// <code>
    /// &lt;ArrayOfKeyValueOfstringanyType xmlns="http://schemas.microsoft.com/2003/10/Serialization/Arrays"
    ///     xmlns:i="http://www.w3.org/2001/XMLSchema-instance" xmlns:x="http://www.w3.org/2001/XMLSchema"&gt;
    ///   &lt;KeyValueOfstringanyType&gt;&lt;Key&gt;WorkingDir&lt;/Key&gt;&lt;Value i:type="x:string"&gt;%AppData%\SelraTix&lt;/Value&gt;&lt;/KeyValueOfstringanyType&gt;
    /// &lt;/ArrayOfKeyValueOfstringanyType&gt;
    /// </code>
    /// Values of other types than the XML schema's need their type among the known types.
    /// </summary>
    public abstract class AppSettingsConfig
    {
        private readonly DataContractSerializer _serializer;
        private readonly string _userPath;
        private readonly string _appPath;
        private readonly Dictionary<string, object> _appSettings;
        private readonly Dictionary<string, object> _userSettings;

        protected AppSettingsConfig(byte[] defaults, string fileName, string userPath, params Type[] knownTypes)
        {
            _serializer = new DataContractSerializer(typeof(Dictionary<string, object>), knownTypes);
            _userPath = userPath.ExpandEnvVars();
            _appSettings = Read(defaults);

            _appPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (File.Exists(_appPath))
            {
                foreach (var setting in Read(File.ReadAllBytes(_appPath)))
                {
                    _appSettings[setting.Key] = setting.Value;
                }
            }

            _userSettings = File.Exists(_userPath) ? Read(File.ReadAllBytes(_userPath)) : new Dictionary<string, object>();
        }

        /// <summary>
        /// The user's value, else the application's. A missing list comes back empty, not null.
        /// </summary>
        /// <param name="fromApp">Reads the application's value only.</param>
        protected T Get<T>([CallerMemberName] string key = null, bool fromApp = false)
        {
            if ((fromApp || !_userSettings.TryGetValue(key, out var value)) && !_appSettings.TryGetValue(key, out value))
            {
                value = null;
            }

            // A list read for the user becomes the user's own (a copy of the application's), so
            // that what is added to it is saved.
            if (!fromApp && value is IList && !value.GetType().IsArray && !_userSettings.ContainsKey(key))
            {
                value = _userSettings[key] = Activator.CreateInstance(value.GetType(), value);
            }

            if (value == null && typeof(IList).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsArray)
            {
                return Activator.CreateInstance<T>();
            }

            return value is T typedValue ? typedValue : default;
        }

        protected void Set<T>(string key, T value)
        {
            _userSettings[key] = value;
        }

        protected void Set(object value, [CallerMemberName] string key = null)
        {
            _userSettings[key] = value;
        }

        /// <param name="forApp">Sets the application's value (every user's), which Save(true, ...) writes.</param>
        protected void Set(string key, object value, bool forApp)
        {
            (forApp ? _appSettings : _userSettings)[key] = value;
        }

        public void Save()
        {
            Save(false, false, null);
        }

        /// <param name="toAppFile">Writes the application's file instead of the user's.</param>
        /// <param name="withAppValues">Writes the application's values too, under the user's.</param>
        /// <param name="path">The file to write; empty for the user's (or application's) file.</param>
        public void Save(bool toAppFile, bool withAppValues, string path)
        {
            var settings = new Dictionary<string, object>(withAppValues || toAppFile ? _appSettings : new Dictionary<string, object>());
            if (!toAppFile)
            {
                foreach (var setting in _userSettings)
                {
                    settings[setting.Key] = setting.Value;
                }
            }

            path = path.IsNotEmpty() ? path : toAppFile ? _appPath : _userPath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var stream = File.Create(path))
            {
                _serializer.WriteObject(stream, settings);
            }
        }

        private Dictionary<string, object> Read(byte[] xml)
        {
            if (xml == null || xml.Length == 0)
            {
                return new Dictionary<string, object>();
            }

            using (var stream = new MemoryStream(xml))
            {
                return (Dictionary<string, object>)_serializer.ReadObject(stream);
            }
        }
    }
}
