using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXVEVO.Vision.Models.CDX
{
    /// <summary>
    /// The CDX contract exchanged with the UI and the Fusion helper service as JSON.
    /// </summary>
    public class CDXDataContract
    {
        public CDXDataContract()
        {
            CoreData = new CoreData();
        }

        /// <summary>
        /// A deep copy: later changes to either contract leave the other as it was.
        /// </summary>
        public CDXDataContract(CDXDataContract inComing)
        {
            Deserialize(JsonConvert.SerializeObject(inComing));
        }

        public CoreData CoreData { get; set; }

        /// <summary>
        /// Fills this contract from its JSON text.
        /// </summary>
        public void Deserialize(string json)
        {
            CoreData = JsonConvert.DeserializeObject<CDXDataContract>(json).CoreData;
        }
    }

    public class CoreData
    {
        public UIRender UIRendering { get; set; }
        public StateInfo StateInfo { get; set; }
        public DeviceInfo DeviceInfo { get; set; }
        public string TaskName { get; set; }
        public DiagnosticInfo DiagnosticInfo { get; set; }
    }

    public class UIRender
    {
        public string CategoryType { get; set; }
        public string MessageID { get; set; }
        public string Message { get; set; }
        public string Recipient { get; set; }
        public UIParameter[] Parameters { get; set; }
    }

    public class UIParameter
    {
        public string ActionName { get; set; }
        public List<string> DataValues { get; set; }
        public string Label { get; set; }
        public string Type { get; set; }
    }

    /// <summary>
    /// UI parameters as a UI sends them.
    /// </summary>
    public class UIDisplayData
    {
        public List<UIParameter> UiDisplayData { get; set; }
    }

    public class StateInfo
    {
    }

    public class DeviceInfo
    {
        public string DeviceID { get; set; }
        public string DeviceInstanceID { get; set; }
        public string DUID { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public DevProperties DevProperties { get; set; }
    }

    public class DevProperties
    {
        public List<DevProp> Properties { get; set; }
    }

    public class DevProp
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public bool IsArray { get; set; }
        public IList<string> ValueArray { get; set; }
    }

    /// <summary>
    /// DiagnosticData[0] lists the diagnostic tasks, one dictionary each, keyed first by the task name.
    /// </summary>
    public class DiagnosticInfo
    {
        public List<List<Dictionary<string, string>>> DiagnosticData { get; set; }
    }
}
