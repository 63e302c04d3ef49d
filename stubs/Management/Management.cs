// Stand-in for Windows' WMI (System.Management; Mono's only throws NotImplementedException), with the
// members that HardwareInfo calls. The instances come from the text file named by WMI_DATA: a line
// "[ClassName]" starts an instance of that class, and each "Property=Value" line after it is one of
// its properties. Names match without case; True and False come back as bool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    public class PropertyDataCollection
    {
        internal readonly Dictionary<string, PropertyData> items = new Dictionary<string, PropertyData>(StringComparer.OrdinalIgnoreCase);

        public PropertyData this[string propertyName]
        {
            get
            {
                if (!items.TryGetValue(propertyName, out PropertyData data))
                    throw new ManagementException("Not found: " + propertyName);
                return data;
            }
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        public PropertyDataCollection Properties { get; protected set; } = new PropertyDataCollection();
        internal string ClassName;

        public object this[string propertyName] => Properties[propertyName].Value;

        public object GetPropertyValue(string propertyName) => this[propertyName];

        public virtual void Dispose() { }

        /// <summary>Every instance in the WMI_DATA file.</summary>
        internal static List<ManagementObject> Repository()
        {
            var all = new List<ManagementObject>();
            string path = Environment.GetEnvironmentVariable("WMI_DATA");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return all;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    all.Add(new ManagementObject { ClassName = line.Substring(1, line.Length - 2).Trim() });
                else if (equals > 0 && all.Count > 0)
                {
                    string name = line.Substring(0, equals).Trim(), text = line.Substring(equals + 1).Trim();
                    // Values come back only as bool or string, whereas WMI returns each property
                    // in its declared type, such as integers or string arrays.
                    object value = bool.TryParse(text, out bool flag) ? (object)flag : text;
                    all[all.Count - 1].Properties.items[name] = new PropertyData { Value = value };
                }
            }
            return all;
        }

        internal static ManagementObjectCollection Instances(string className, string[] selected)
        {
            var found = Repository().Where(o => string.Equals(o.ClassName, className, StringComparison.OrdinalIgnoreCase)).ToList();
            if (selected != null && selected.Length > 0)
                foreach (ManagementObject instance in found)
                    foreach (string name in instance.Properties.items.Keys.ToList())
                        if (!selected.Contains(name, StringComparer.OrdinalIgnoreCase))
                            instance.Properties.items.Remove(name);
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        readonly string path;

        public ManagementObject() { }

        /// <summary>An object path: Class.Key="Value".</summary>
        public ManagementObject(string path)
        {
            this.path = path;
        }

        /// <summary>Loads the instance that the object path names.</summary>
        public void Get()
        {
            // Only a single-key Class.Key=Value path is accepted, while WMI object paths may also
            // name a namespace and several keys.
            Match match = Regex.Match(path ?? "", "^(\\w+)\\.(\\w+)=\"?([^\"]*)\"?$");
            if (!match.Success)
                throw new ManagementException("Invalid object path: " + path);
            ManagementObject instance = Instances(match.Groups[1].Value, null).Cast<ManagementObject>().FirstOrDefault(o =>
                o.Properties.items.TryGetValue(match.Groups[2].Value, out PropertyData key) && string.Equals(key.Value?.ToString(), match.Groups[3].Value, StringComparison.OrdinalIgnoreCase));
            if (instance == null)
                throw new ManagementException("Not found: " + path);
            ClassName = instance.ClassName;
            Properties = instance.Properties;
        }
    }

    public class ManagementClass : ManagementObject
    {
        readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObjectCollection GetInstances() => Instances(className, null);
    }

    public class ObjectQuery
    {
        public string QueryString { get; set; }
    }

    public class SelectQuery : ObjectQuery
    {
        public string ClassName { get; set; }
        public string[] SelectedProperties { get; set; }

        /// <summary>The condition is not applied: the program gives none.</summary>
        public SelectQuery(string className, string condition, string[] selectedProperties)
        {
            ClassName = className;
            SelectedProperties = selectedProperties;
        }
    }

    public class ManagementObjectSearcher
    {
        public ObjectQuery Query { get; set; }

        public ManagementObjectSearcher() { }

        /// <summary>A WQL "select Property, ... from Class" or a bare class name.</summary>
        public ManagementObjectSearcher(string queryString)
        {
            Query = new ObjectQuery { QueryString = queryString };
        }

        public ManagementObjectCollection Get()
        {
            if (Query is SelectQuery select)
                return ManagementBaseObject.Instances(select.ClassName, select.SelectedProperties);
            // A query with a where clause fails this pattern, and its whole text is then taken as
            // a class name, so it finds no instances; WMI would filter by the condition.
            Match match = Regex.Match(Query.QueryString.Trim(), "^select\\s+(.+?)\\s+from\\s+(\\w+)$", RegexOptions.IgnoreCase);
            if (!match.Success)
                return ManagementBaseObject.Instances(Query.QueryString.Trim(), null);
            string[] selected = match.Groups[1].Value.Trim() == "*" ? null : match.Groups[1].Value.Split(',').Select(p => p.Trim()).ToArray();
            return ManagementBaseObject.Instances(match.Groups[2].Value, selected);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(items);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Does nothing here, while the library's collection releases the WMI enumerator it holds.
        /// </summary>
        public void Dispose() { }

        public class ManagementObjectEnumerator : IEnumerator
        {
            readonly List<ManagementObject> items;
            int index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current => items[index];
            object IEnumerator.Current => Current;
            public bool MoveNext() => ++index < items.Count;
            public void Reset() => index = -1;
        }
    }
}
