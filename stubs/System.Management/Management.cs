// Stand-in for the framework's System.Management (WMI); Mono's copy throws NotImplementedException.
// Only the members fenviRex calls: ManagementObjectSearcher(string).Get(), ManagementObjectCollection
// (enumerable) and ManagementObject's string indexer, with the framework's shape (the indexer on
// ManagementBaseObject, the collection's nested enumerator) so that an exe compiled against the
// framework's System.Management also runs with this one. The only query answered is
// "Select * from Win32_Volume", from this machine's real volumes (see LinuxVolumes); any other
// query throws NotSupportedException.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>Runs the query; like WMI, a query that cannot be answered fails here.</summary>
        public ManagementObjectCollection Get()
        {
            string q = Regex.Replace((_query ?? string.Empty).Trim(), @"\s+", " ");
            if (!string.Equals(q, "Select * from Win32_Volume", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("This System.Management stand-in answers only \"Select * from Win32_Volume\", not: " + _query);
            var list = new List<ManagementObject>();
            foreach (IDictionary<string, object> props in LinuxVolumes.Read())
                list.Add(new ManagementObject(props));
            return new ManagementObjectCollection(list);
        }
    }

    /// <summary>Shaped like the framework's, so an exe compiled against either assembly runs with this one.</summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            _items = items;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(_items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementObject> _items;
            private int _index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> items)
            {
                _items = items;
            }

            public ManagementBaseObject Current
            {
                get { return _items[_index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return ++_index < _items.Count;
            }

            public void Reset()
            {
                _index = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementBaseObject
    {
        private readonly IDictionary<string, object> _props;

        internal ManagementBaseObject(IDictionary<string, object> props)
        {
            _props = new Dictionary<string, object>(props, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>A Win32_Volume property (names are case-insensitive, as in WMI).</summary>
        public object this[string propertyName]
        {
            get
            {
                object v;
                if (propertyName != null && _props.TryGetValue(propertyName, out v))
                    return v;
                throw new NotSupportedException("Win32_Volume property not provided by this stand-in: " + propertyName);
            }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(IDictionary<string, object> props) : base(props)
        {
        }
    }
}
