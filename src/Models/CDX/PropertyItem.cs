using System;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Models.DNA;

namespace IXVEVO.Vision.Models.CDX
{
    /// <summary>
    /// One named, typed device property. Value and ValueArray are two views of one value: an array
    /// value reads as its elements joined by Punctuation.FormatNewPara, and such a joined text set
    /// as the Value of an array item is split back into its elements.
    /// </summary>
    public class PropertyItem
    {
        private string[] values = Array.Empty<string>();

        public PropertyItem()
        {
        }

        public PropertyItem(PropertyItem inComing)
        {
            Name = inComing.Name;
            Type = inComing.Type;
            CIMType = inComing.CIMType;
            IsArray = inComing.IsArray;
            values = (string[])inComing.values.Clone();
        }

        public PropertyItem(string name, string value, string type, bool isArray)
        {
            Name = name;
            Type = type;
            IsArray = isArray;
            Value = value;
            SetCimTypeFromType();
        }

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// The C# type name of the value, e.g. String, String[], UInt32, IntPtr.
        /// </summary>
        public string Type { get; set; } = CIMTags.StringType;

        public string CIMType { get; set; } = CIMTags.CIMStringType;

        public bool IsArray { get; set; }

        public string Value
        {
            get => string.Join(Punctuation.FormatNewPara, values);
            set => values = value == null ? Array.Empty<string>() : IsArray ? value.Split(Punctuation.FormatNewPara) : new[] { value };
        }

        public string[] ValueArray
        {
            get => values;
            set => values = value ?? Array.Empty<string>();
        }

        /// <summary>
        /// The value as its Type says: a UInt32, an Int64 for a handle, the elements of an array,
        /// else the text. A text that does not parse stays a text.
        /// </summary>
        public object ReturnAsType()
        {
            switch (Type)
            {
                case DeviceTags.UInt32Type:
                    return UInt32.TryParse(Value, out UInt32 number) ? number : Value;
                case DeviceTags.IntPtrType:
                    return Int64.TryParse(Value, out Int64 handle) ? handle : Value;
                default:
                    return IsArray ? ValueArray : Value;
            }
        }

        /// <summary>
        /// CIM types are named like the C# ones, without the array mark.
        /// </summary>
        public void SetCimTypeFromType()
        {
            CIMType = Type.TrimEnd('[', ']');
        }
    }
}
