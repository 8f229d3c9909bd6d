/*
 * Runs one named command against an IDeviceItem and reports the outcome as a LogItem that can
 * carry an ActionReturn payload. RunAction builds a fresh LogItem and ActionReturn preset to
 * success, and a switch on the command string picks the device call. Each case judges failure by
 * its own test: a false return, DeviceID being empty or not, a null result, or too few fields. A
 * final check on LogMessage then decides whether the formatted failure message, return code and
 * payload are attached. No state is kept between calls.
 */
using System;
using IXVEVO.Vision.Utils.Logging;
using IXVEVO.Vision.Models.DNA;

namespace IXVEVO.Vision.HW.Devices;

/// <summary>
/// Provides action interface functionality for device operations.
/// </summary>
/// <remarks>
/// ActionInterface handles communication with devices by executing commands like:
/// - Data copying and overwriting
/// - Property manipulation
/// - Registry operations
/// - Notifications
/// </remarks>
public class ActionInterface
{
    /// <summary>
    /// The value rc keeps when no case marks a failure, such as a Copy that returns true.
    /// </summary>
    private const int NoReturnCode = 800000;
    /// <summary>
    /// Stored in rc by every case that detects a failure.
    /// </summary>
    private const int FailureReturnCode = 910000;

    /// <summary>
    /// Command names that RunAction matches. A switch on a string compares ordinally and
    /// case-sensitively, so "copy" falls through to the default branch.
    /// </summary>
    private static class DeviceCommands
    {
        // Core device operations
        public const string Copy = "COPY";
        public const string Clear = "CLEAR";
        public const string OverWrite = "OVERWRITE";
        public const string Toggle = "TOGGLE";
        public const string Health = "HEALTH";
        public const string GetDictionary = "GETDICTIONARY";
        public const string Notify = "NOTIFY";
        public const string UpdateData = "UPDATEDATA";
        public const string Set = "SET";
        public const string Unknown = "***UNKNOWN***";
        // Registry operations
        public const string GetFromRegistry = "GETFROMREGISTRY";
        public const string DeviceInstanceIDPath = "DEVICEINSTANCEIDPATH";
        public const string DeviceInstanceIDPathProperty = "DEVICEINSTANCEIDPATHPROPERTY";
    }

    /// <summary>
    /// Runs action on the device
    /// </summary>
    /// <remarks>
    /// Run action on the device.  For example, run a GET on the device and send it to the caller
    /// </remarks>
    /// <param name="inComingObj">Rerefence to the device object</param>
    /// <param name="commandName">COMMAND to execute</param>
    /// <param name="inComingData">Data sent with the action</param>
    /// <returns>Log item with error and status</returns>
    public LogItem RunAction(IDeviceItem inComingObj, String commandName, Object inComingData)
    {
        // Both result objects are created per call. data is attached to ret_val only at the end,
        // and only on the failure-message path.
        LogItem ret_val = new LogItem();
        ActionReturn data = new ActionReturn();
        // Every case starts as a success, so each branch only has to downgrade on its own failure
        // test.
        data.actionStatus = ServiceDebugger.SuccessText;
        ret_val.DataType = typeof(ActionReturn);
        // Local time in the current culture's default format. The Notify and Set branches write it
        // again.
        ret_val.TimeStamp = DateTime.Now.ToString();
        ret_val.Severity = LogSeverity.MethodCall;
        // Stays NoReturnCode unless a branch sets FailureReturnCode.
        int rc = NoReturnCode;

        switch (commandName)
        {
            case DeviceCommands.Copy:
                {
                    ret_val.Component = DeviceCommands.Copy;
                    // inComingData must be an IDeviceItem; any other non-null type makes the cast
                    // throw InvalidCastException before Copy runs.
                    if (!inComingObj.Copy((IDeviceItem)inComingData))
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.Clear:
                {
                    ret_val.Component = DeviceCommands.Clear;
                    // Clear has no return value, so success is inferred afterwards: the clear
                    // counts only if DeviceID ends up as string.Empty.
                    inComingObj.Clear();
                    if (inComingObj.DeviceID != string.Empty)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.OverWrite:
                {
                    ret_val.Component = DeviceCommands.OverWrite;
                    // Here the opposite test applies: after overwriting, an empty DeviceID means
                    // no usable identity was copied in, so it is a failure.
                    inComingObj.OverwriteExcludingConnections((IDeviceItem)inComingData);
                    if (inComingObj.DeviceID == string.Empty)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.UpdateData:
                {
                    ret_val.Component = DeviceCommands.UpdateData;
                    // Judged the same way as OverWrite: an empty DeviceID after DataOverwrite is a
                    // failure.
                    inComingObj.DataOverwrite((IDeviceItem)inComingData);
                    if (inComingObj.DeviceID == string.Empty)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.Health:
                {
                    // The health result is not captured. The branch reports success and does not
                    // set Component.
                    inComingObj.HealthStatus();
                    ret_val.LogMessage = ServiceDebugger.SuccessText;
                    break;
                }
            case DeviceCommands.GetFromRegistry:
                {
                    ret_val.Component = DeviceCommands.GetFromRegistry;
                    // A null inComingData casts to a null string without error. Only the registry
                    // call's own result decides success.
                    data.data = inComingObj.GetClassRegistryValue((string)inComingData);
                    data.type = typeof(Object);
                    // An "is not Object" pattern is true only for null, so any non-null value,
                    // even an empty one, is a success.
                    if (data.data is not Object)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.DeviceInstanceIDPath:
                {
                    ret_val.Component = DeviceCommands.DeviceInstanceIDPath;
                    data.data = inComingObj.GetDeviceInstanceIDPathRegistryValue((string)inComingData);
                    data.type = typeof(Object);
                    if (data.data is not Object)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.DeviceInstanceIDPathProperty:
                {
                    ret_val.Component = DeviceCommands.DeviceInstanceIDPathProperty;
                    data.data = inComingObj.GetDeviceInstanceIDPathPropertyItemFromRegistry((String)inComingData);
                    // The payload type is recorded as PropertyItem, unlike the two registry
                    // branches above, which record Object.
                    data.type = typeof(IXVEVO.Vision.Models.CDX.PropertyItem);
                    if (data.data is not Object)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.GetDictionary:
                {
                    ret_val.Component = DeviceCommands.GetDictionary;
                    // Fails only if ReturnDataAsDictionary returns null. An empty dictionary still
                    // succeeds.
                    data.data = inComingObj.ReturnDataAsDictionary();
                    data.type = typeof(System.Collections.Generic.IDictionary<string, string>);
                    if (data.data is not Object)
                    {
                        ret_val.Severity = LogSeverity.Error;
                        rc = FailureReturnCode;
                        data.actionStatus = ServiceDebugger.FailureText;
                    }
                    break;
                }
            case DeviceCommands.Notify:
                {
                    string sendDevice = string.Empty;
                    string[] notify_data = new string[0];
                    string description = string.Empty;
                    // GetType() throws on a null inComingData. The comparisons are exact, so a
                    // subclass or another collection type matches none of them and leaves
                    // notify_data empty.
                    if (inComingData.GetType() == typeof(string[]))
                    {
                        notify_data = (string[])inComingData;
                    }
                    else if (inComingData.GetType() == typeof(System.Collections.Generic.List<object>))
                    {
                        // Only List<object> qualifies. A List<string> would leave notify_data
                        // empty.
                        System.Collections.Generic.List<object> inComingList = (System.Collections.Generic.List<object>)inComingData;
                        notify_data = new string[inComingList.Count];
                        for (int notify_i = 0; notify_i < inComingList.Count; notify_i++)
                        {
                            // Null list entries become empty strings. Set uses a default-value
                            // constant for them instead.
                            notify_data[notify_i] = inComingList[notify_i] == null ? string.Empty : inComingList[notify_i].ToString();
                        }
                    }
                    else if (inComingData.GetType() == typeof(string))
                    {
                        // A delimited string is split positionally: field 0 is the target device,
                        // field 1 the description, field 2 the message, field 3 the fourth
                        // argument.
                        notify_data = ((string)inComingData).Split(DevConstants.PARAMETER_DELIMITER);
                    }
                    ret_val.LogMessage = IXVEVO.Vision.Models.DNA.ServiceDebugger.CampaignFailureText;
                    ret_val.TimeStamp = System.DateTime.Now.ToString();
                    // Error severity stays only when no fields were supplied.
                    ret_val.Severity = LogSeverity.Error;
                    if (notify_data.Length > 0)
                    {
                        sendDevice = notify_data[0];
                        // A notification that is sent is logged at debug severity, not as an error.
                        ret_val.Severity = LogSeverity.Debug;
                        if (notify_data.Length > 0)
                        {
                            sendDevice = notify_data[0];
                            if (notify_data.Length > 1)
                            {
                                description = notify_data[1];
                            }
                            // The field count picks the overload shape. Missing fields are sent as
                            // empty strings and null. For example, two fields send (device,
                            // description, "", null), and with four or more fields only the first
                            // four are used.
                            switch (notify_data.Length)
                            {
                                case 1:
                                    {
                                        inComingObj.SendNotification(sendDevice, string.Empty, String.Empty, null);
                                        break;
                                    }
                                case 2:
                                    {
                                        inComingObj.SendNotification(sendDevice, description, String.Empty, null);
                                        break;
                                    }
                                case 3:
                                    {
                                        // When a message field is present, it is copied into the
                                        // log entry. The success text written after the switch
                                        // then overwrites it.
                                        ret_val.LogMessage = notify_data[2];
                                        inComingObj.SendNotification(sendDevice, description, notify_data[2], null);
                                        break;
                                    }
                                default:
                                    {
                                        ret_val.LogMessage = notify_data[2];
                                        inComingObj.SendNotification(sendDevice, description, notify_data[2], notify_data[3]);
                                        break;
                                    }
                            }
                        }
                    }
                    // Notify always leaves through the success path, so ReturnCode and Data are
                    // never attached, even with no fields. Only Severity, Error versus Debug,
                    // distinguishes the two.
                    ret_val.LogMessage = IXVEVO.Vision.Models.DNA.ServiceDebugger.SuccessText;
                    break;
                }
            case DeviceCommands.Toggle:
                {
                    // The two flags are passed positionally to GetDeviceProperties. The branch
                    // always reports success and does not set Component.
                    inComingObj.GetDeviceProperties(true, false);
                    ret_val.LogMessage = IXVEVO.Vision.Models.DNA.ServiceDebugger.SuccessText;
                    break;
                }
            case DeviceCommands.Set:
                {
                    string pName;
                    string[] set_data = new string[0];
                    // As in Notify, a null inComingData throws here, and only exact string[],
                    // List<object> or string types produce fields.
                    if (inComingData.GetType() == typeof(string[]))
                    {
                        set_data = (string[])inComingData;
                    }
                    else if (inComingData.GetType() == typeof(System.Collections.Generic.List<object>))
                    {
                        System.Collections.Generic.List<object> inComingList = (System.Collections.Generic.List<object>)inComingData;
                        set_data = new string[inComingList.Count];
                        for (int set_i = 0; set_i < inComingList.Count; set_i++)
                        {
                            // Null entries become the default-value constant, so a null value is
                            // still sent to SetDeviceProperty rather than skipped.
                            set_data[set_i] = inComingList[set_i] == null ? IXVEVO.Vision.Models.DNA.ConstantValue.DEFUALT_VALUE_STRING : inComingList[set_i].ToString();
                        }
                    }
                    else if (inComingData.GetType() == typeof(string))
                    {
                        set_data = ((string)inComingData).Split(DevConstants.PARAMETER_DELIMITER);
                    }
                    // The result is preset to failure so that the early break for empty input, and
                    // the one-field case, both return as failures.
                    pName = String.Empty;
                    ret_val.LogMessage = IXVEVO.Vision.Models.DNA.ServiceDebugger.CampaignFailureText;
                    ret_val.Severity = LogSeverity.Error;
                    data.actionStatus = ServiceDebugger.FailureText;
                    rc = FailureReturnCode;
                    if (set_data.Length == 0)
                    {
                        break;
                    }
                    ret_val.LogMessage = IXVEVO.Vision.Models.DNA.ServiceDebugger.CampaignFailureText;
                    ret_val.TimeStamp = System.DateTime.Now.ToString();
                    ret_val.Severity = LogSeverity.Error;
                    rc = FailureReturnCode;
                    // Field 0 is the property name and field 1 its value. Any further fields are
                    // ignored.
                    pName = set_data[0];
                    if (set_data.Length > 1)
                    {
                        // For example, ["Mode","On"] calls SetDeviceProperty("Mode","On") and
                        // marks success. A lone ["Mode"] sets nothing and stays a failure.
                        inComingObj.SetDeviceProperty(pName, set_data[1]);
                        // rc keeps FailureReturnCode, but with SuccessText in LogMessage the
                        // closing block is skipped, so that code is never written out.
                        ret_val.Severity = LogSeverity.MethodCall;
                        ret_val.LogMessage = IXVEVO.Vision.Models.DNA.ServiceDebugger.SuccessText;
                        data.actionStatus = ServiceDebugger.SuccessText;
                    }
                    break;
                }
            default:
                {
                    // Any unmatched command, including a differently cased known one, is reported
                    // under the Unknown component with no payload type.
                    ret_val.Component = DeviceCommands.Unknown;
                    ret_val.Severity = LogSeverity.Error;
                    rc = FailureReturnCode;
                    data.type = null;
                    data.actionStatus = ServiceDebugger.FailureText;
                    break;
                }
        }
        // Only branches that wrote SuccessText into LogMessage skip this block: Health, Notify,
        // Toggle, and Set with a value. The other branches leave LogMessage as the LogItem held
        // it. Set does not assign Component, so its failure message uses whatever Component the
        // LogItem already had.
        if (ret_val.LogMessage != ServiceDebugger.SuccessText)
        {
            ret_val.LogMessage = string.Format(ServiceDebugger.FailureRuntimeText, ret_val.Component);
            ret_val.ReturnCode = rc.ToString();
            ret_val.Data = data;
        }
        // On the success path ret_val carries no ReturnCode or Data, so callers read the outcome
        // from Severity and LogMessage.
        return ret_val;
    }
}
