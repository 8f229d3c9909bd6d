using IXVEVO.Vision.Models.CDX;

namespace IXVEVO.Vision.Models.DNA
{
    /// <summary>
    /// General values. BlankSpace is the default of optional text parameters, so it stays a const.
    /// </summary>
    public static class Constants
    {
        public const string BlankSpace = "";
        public const int Invalid = -1;
    }

    public static class Quantity
    {
        public const int Zero = 0;
    }

    /// <summary>
    /// FormatSpace joins a device ID and its instance ID (the Windows path separator), ParentIndex
    /// joins a property name and an element position, FormatNewPara joins the elements of a
    /// flattened array value.
    /// </summary>
    public static class Punctuation
    {
        public const string FormatSpace = "\\";
        public const string ParentIndex = ".";
        public const string FormatNewPara = "\n";
    }

    public static class InformationalMessage
    {
        public const string NotFound = "Not Found";
        public const string PathNotFound = "Path Not Found";
    }

    /// <summary>
    /// PnpError and Unknown are compared with lower-cased device texts, so they stay lower-case.
    /// </summary>
    public static class OperationResult
    {
        public const string DeviceOk = "Device OK";
        public const string NotImplemented = "Not implemented";
        public const string PnpError = "error";
        public const string Problem = "Problem";
        public const string Unknown = "unknown";
        public const string Unresponsive = "Unresponsive";
    }

    public static class ResultText
    {
        public const string Unsupported = "Unsupported";
    }

    public static class ServiceDebugger
    {
        public const string SuccessText = "Success";
        public const string FailureText = "Failure";
        public const string CampaignFailureText = "The command did not complete";
        /// <summary>
        /// Formatted with the command name for every outcome but the plain success text, so it only
        /// says where the outcome is found.
        /// </summary>
        public const string FailureRuntimeText = "{0} finished: its status and data are in the action return";
    }

    public static class ConstantValue
    {
        public const string DEFUALT_VALUE_STRING = "Default";
    }

    public static class AppData
    {
        public const string PathLogFileSE = "/IXVEVO/Vision/Devices.log";
    }

    public static class TypeNames
    {
        public const string CDXDataContractTypeName = nameof(CDXDataContract);
        public const string CoreDataTypeName = nameof(CoreData);
        public const string UIRenderTypeName = nameof(UIRender);
    }

    /// <summary>
    /// UIRenderer is a key that every serialized UIRender holds and UI display data does not.
    /// </summary>
    public static class MarkFor
    {
        public const string JsonSquareStart = "[";
        public const string JsonSquareEnd = "]";
        public const string JsonCurlStart = "{";
        public const string JsonCurlEnd = "}";
        public const string UIRenderer = "\"CategoryType\"";
    }

    /// <summary>
    /// Task names of the Fusion helper service and the default name of its pipe.
    /// </summary>
    public static class FusionTags
    {
        public const string GetDeviceProperties = "GetDeviceProperties";
        public const string GetDiagnosticTaskList = "GetDiagnosticTaskList";
        public const string GetRegistryValue = "GetRegistryValue";
        public const string PipeName = "IXVEVO.Vision.Fusion";
    }

    public static class TestText
    {
        public const string GenericXMessage = "Fusion service request without device data: ";
    }
}
