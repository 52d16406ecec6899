// Stand-in for WMI (System.Management) with only the members that 002 and 005 call: a
// Win32_UserAccount query answers the local user accounts listed in the file that
// $STANDIN_WMI_ACCOUNTS names, one "Name SID" a line (no account when it is unset).
// Each account is a ManagementObject with the properties Name and SID.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            if (query.IndexOf(" from Win32_UserAccount", StringComparison.OrdinalIgnoreCase) < 0)
            {
                throw new NotImplementedException("The WMI stand-in answers only Win32_UserAccount: " + query);
            }

            var file = Environment.GetEnvironmentVariable("STANDIN_WMI_ACCOUNTS");
            var lines = string.IsNullOrEmpty(file) ? new string[0] : File.ReadAllLines(file);
            var accounts = new List<ManagementBaseObject>();
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                var split = line.LastIndexOfAny(new[] { ' ', '\t' });
                var account = new ManagementObject();
                account.Properties.Add(new PropertyData("Name", split < 0 ? "" : line.Substring(0, split).TrimEnd()));
                account.Properties.Add(new PropertyData("SID", line.Substring(split + 1)));
                accounts.Add(account);
            }
            return new ManagementObjectCollection(accounts);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IDisposable
    {
        private readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(objects.GetEnumerator());

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            private readonly IEnumerator<ManagementBaseObject> inner;

            internal ManagementObjectEnumerator(IEnumerator<ManagementBaseObject> inner)
            {
                this.inner = inner;
            }

            public ManagementBaseObject Current => inner.Current;

            public bool MoveNext() => inner.MoveNext();

            public void Dispose() => inner.Dispose();
        }
    }

    public class ManagementBaseObject
    {
        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class PropertyDataCollection
    {
        private readonly List<PropertyData> properties = new List<PropertyData>();

        internal void Add(PropertyData property) => properties.Add(property);

        public PropertyDataEnumerator GetEnumerator() => new PropertyDataEnumerator(properties.GetEnumerator());

        public class PropertyDataEnumerator
        {
            private readonly IEnumerator<PropertyData> inner;

            internal PropertyDataEnumerator(IEnumerator<PropertyData> inner)
            {
                this.inner = inner;
            }

            public PropertyData Current => inner.Current;

            public bool MoveNext() => inner.MoveNext();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
