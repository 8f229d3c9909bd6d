using System.Collections.Generic;
using System.Management;

namespace IXVEVO.Vision.HW.PCim
{
    public static class CIMTags
    {
        public const string PnPEntityKey = "PnPEntity";
        public const string Win32_PnPEntity = "Win32_PnPEntity";
        public const string StringType = "String";
        public const string StringArrayType = "String[]";
        public const string CIMStringType = "String";
    }

    /// <summary>
    /// The WMI queries, by table key.
    /// </summary>
    public static class CIMData
    {
        public static readonly IReadOnlyDictionary<string, string> CIMTables = new Dictionary<string, string>
        {
            [CIMTags.PnPEntityKey] = "SELECT * FROM " + CIMTags.Win32_PnPEntity,
        };
    }

    /// <summary>
    /// Base of the property-name classes; it adds no names of its own.
    /// </summary>
    public class PropertyKeys
    {
    }

    public interface ICimProvider
    {
        IList<ManagementObject> GetManagementObjectDataFromTable(string query, string tableName);
    }

    /// <summary>
    /// Reads WMI tables.
    /// </summary>
    public class CIMProvider : ICimProvider
    {
        /// <summary>
        /// Runs the query and returns the objects of the named table that it gives.
        /// </summary>
        public IList<ManagementObject> GetManagementObjectDataFromTable(string query, string tableName)
        {
            List<ManagementObject> outValue = new List<ManagementObject>();
            foreach (ManagementObject entry in new ManagementObjectSearcher(query).Get())
            {
                if (entry.Path.ClassName == tableName)
                {
                    outValue.Add(entry);
                }
            }
            return outValue;
        }
    }
}
