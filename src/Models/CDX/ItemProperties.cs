using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Models.DNA;

namespace IXVEVO.Vision.Models.CDX
{
    /// <summary>
    /// The properties of one device, in the order they were added, with the header fields of the
    /// WMI object they came from. Path is the device's instance path (its PNPDeviceID), which the
    /// registry reads use.
    /// </summary>
    public class ItemProperties
    {
        public ItemProperties()
        {
        }

        public ItemProperties(ManagementObject inComing)
        {
            foreach (PropertyData data in inComing.Properties)
            {
                PropertyItem item = new PropertyItem();
                item.Name = data.Name;
                item.IsArray = data.IsArray;
                item.Type = data.Value?.GetType().Name ?? (data.IsArray ? CIMTags.StringArrayType : CIMTags.StringType);
                item.SetCimTypeFromType();
                if (data.Value is Array elements)
                {
                    item.ValueArray = elements.Cast<object>().Select(element => element?.ToString() ?? string.Empty).ToArray();
                }
                else
                {
                    item.Value = data.Value?.ToString() ?? string.Empty;
                }
                Add(item);
            }

            ClassName = inComing.Path.ClassName;
            IsClass = inComing.Path.IsClass;
            IsInstance = inComing.Path.IsInstance;
            IsSingleton = inComing.Path.IsSingleton;
            NamespacePath = inComing.Path.NamespacePath;
            RelativePath = inComing.Path.RelativePath;
            Server = inComing.Path.Server;
            if (GetIndexByName(DeviceTags.PNPDeviceID) != Constants.Invalid)
            {
                Path = GetValueByName(DeviceTags.PNPDeviceID);
            }
        }

        public ItemProperties(ItemProperties inComing)
        {
            Copy(inComing);
        }

        public List<PropertyItem> PropertyList { get; } = new List<PropertyItem>();

        public string ClassName { get; set; } = string.Empty;
        public bool IsClass { get; set; }
        public bool IsInstance { get; set; }
        public bool IsSingleton { get; set; }
        public string NamespacePath { get; set; } = string.Empty;
        public string Path { get; set; } = InformationalMessage.PathNotFound;
        public string RelativePath { get; set; } = string.Empty;
        public string Server { get; set; } = string.Empty;

        public PropertyItem this[int index] => PropertyList[index];

        public int Count => PropertyList.Count;

        /// <summary>
        /// Replaces every property and header field with copies of the incoming ones.
        /// </summary>
        public void Copy(ItemProperties inComing)
        {
            Clear();
            PropertyList.AddRange(inComing.PropertyList.Select(item => new PropertyItem(item)));
            ClassName = inComing.ClassName;
            IsClass = inComing.IsClass;
            IsInstance = inComing.IsInstance;
            IsSingleton = inComing.IsSingleton;
            NamespacePath = inComing.NamespacePath;
            Path = inComing.Path;
            RelativePath = inComing.RelativePath;
            Server = inComing.Server;
        }

        /// <summary>
        /// Removes the properties; the header fields stay.
        /// </summary>
        public void Clear()
        {
            PropertyList.Clear();
        }

        public void Add(PropertyItem inComing)
        {
            PropertyList.Add(inComing);
        }

        public int GetIndexByName(string name)
        {
            return PropertyList.FindIndex(item => item.Name == name);
        }

        /// <summary>
        /// An absent property gives an item of that name whose Value is InformationalMessage.NotFound.
        /// </summary>
        public PropertyItem GetItemByName(string name)
        {
            int index = GetIndexByName(name);
            return index == Constants.Invalid ? new PropertyItem(name, InformationalMessage.NotFound, CIMTags.StringType, false) : PropertyList[index];
        }

        /// <summary>
        /// An absent property reads as an empty text.
        /// </summary>
        public string GetValueByName(string name)
        {
            int index = GetIndexByName(name);
            return index == Constants.Invalid ? string.Empty : PropertyList[index].Value;
        }

        public string[] GetValueArrayByName(string name)
        {
            int index = GetIndexByName(name);
            return index == Constants.Invalid ? Array.Empty<string>() : PropertyList[index].ValueArray;
        }

        /// <summary>
        /// Gives the named property the incoming item's value, adding a copy under that name when
        /// it is absent.
        /// </summary>
        public void SetPropertyValueByName(string name, PropertyItem inComing)
        {
            int index = GetIndexByName(name);
            if (index == Constants.Invalid)
            {
                Add(new PropertyItem(inComing) { Name = name });
            }
            else
            {
                PropertyList[index].ValueArray = inComing.ValueArray;
            }
        }
    }
}
