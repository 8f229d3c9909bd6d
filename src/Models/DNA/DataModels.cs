using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// A device as JSON: its identity, the names of its public methods and its other properties.
    /// </summary>
    public class DeviceDataModel
    {
        public string DeviceID { get; set; }
        public string DeviceInstanceID { get; set; }
        public string DUID { get; set; }
        public string DockDUID { get; set; }
        public string DeviceType { get; set; }
        public string PortID { get; set; }
        public string Name { get; set; }
        public string[] Methods { get; set; }
        public Dictionary<string, object> DeviceProperties { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The identity of a device as a host stores it.
    /// </summary>
    public class DevItem
    {
        public string DeviceID { get; set; }
        public string DeviceInstanceID { get; set; }
        public string Name { get; set; }
        public string DUID { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// What an action gives back: its status and its data with the data's type.
    /// </summary>
    public class ActionReturn
    {
        public string actionStatus;
        public object data;
        public Type type;

        public ActionReturn()
        {
        }

        public ActionReturn(object data, Type type, string actionStatus)
        {
            this.data = data;
            this.type = type;
            this.actionStatus = actionStatus;
        }
    }

    public static class ListExtensions
    {
        public static string[] ConvertIListToStringArray(this IList<string> inComing)
        {
            return inComing.ToArray();
        }
    }
}
