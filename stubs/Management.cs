// Stand-in for System.Management (WMI), which only runs on Windows. A host builds WMI objects,
// sets their properties and Put()s them into an in-memory repository; ManagementObjectSearcher
// answers "SELECT * FROM <class>" queries from it. Only the members the library calls are here.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        internal static readonly List<ManagementObject> Repository = new List<ManagementObject>();
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <param name="path">A class name with an optional key, e.g. Win32_PnPEntity.DeviceID="..."</param>
        public ManagementObject(string path)
        {
            Path = new ManagementPath(path);
        }

        public ManagementPath Path { get; }

        public object this[string propertyName]
        {
            get => GetPropertyValue(propertyName);
            set => properties[propertyName] = value;
        }

        public PropertyDataCollection Properties
        {
            get
            {
                PropertyDataCollection outValue = new PropertyDataCollection();
                outValue.AddRange(properties.Select(property => new PropertyData(property.Key, property.Value)));
                return outValue;
            }
        }

        public object GetPropertyValue(string propertyName) => properties[propertyName];

        /// <summary>
        /// Stores the object in the repository.
        /// </summary>
        public ManagementPath Put()
        {
            lock (Repository)
            {
                if (!Repository.Contains(this))
                {
                    Repository.Add(this);
                }
            }
            return Path;
        }
    }

    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            RelativePath = path;
            ClassName = path.Split('.')[0];
        }

        public string ClassName { get; }
        public string RelativePath { get; }
        public bool IsClass => RelativePath == ClassName;
        public bool IsInstance => !IsClass;
        public bool IsSingleton => RelativePath.EndsWith("=@");
        public string NamespacePath => @"root\cimv2";
        public string Server => ".";
    }

    public class PropertyData
    {
        public PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
        public bool IsArray => Value is Array;
    }

    public class PropertyDataCollection : List<PropertyData>
    {
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        /// <summary>
        /// The repository's objects of the class the query selects from.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            string className = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            ManagementObjectCollection outValue = new ManagementObjectCollection();
            lock (ManagementObject.Repository)
            {
                outValue.AddRange(ManagementObject.Repository.Where(entry => string.Equals(entry.Path.ClassName, className, StringComparison.OrdinalIgnoreCase)));
            }
            return outValue;
        }
    }
}
