/*
 * Holds one device as a DeviceProperties collection of named PropertyItem entries. The collection
 * is filled from a WMI Win32_PnPEntity row, another ItemProperties, a flat string dictionary, a
 * CDXDataContract or a Fusion reply, and gaps are then filled from the device's registry path
 * through CurrentController. Typed properties read and write entries by name and cache each
 * entry's position in an int field, so a fill that swaps in a new collection calls Clear first,
 * which resets those positions to -1. DUID is rebuilt from DeviceID and DeviceInstanceID whenever
 * either setter runs. Logger and controller events pass through handlers that stamp EventRecipient
 * and re-raise them on LogEventSender, which also carries results out as DeviceDataModel or
 * CDXDataContract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Vision.HW.Cntrl;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Models.CDX;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Newtonsoft.Json;
using Formatting = IXVEVO.Vision.HW.SetupDI.Formatting;

namespace IXVEVO.Vision.HW.Devices
{
    /// <summary>
    /// Each instance creates its own DeviceProperties collection, logger and controller in
    /// InitializeInfo. OverwriteExcludingConnections and DataOverwrite can make it adopt another
    /// item's controller instead. SendNotification can make DeviceDataContract refer to an object
    /// passed in by the caller rather than the one created here.
    /// </summary>
    public class DeviceItem : IDeviceItem, IListDevice, IDisposable
    {
        #region  PrivateMembers

        /// <summary>
        /// Created in InitializeInfo before anything else that logs, because Clear and most methods
        /// write a debug line through it first. Its event sender is subscribed to the On* handlers,
        /// so everything it raises is re-raised through logEventSndr.
        /// </summary>
        private ILogger LogOut;
        /// <summary>
        /// Outward event channel. Every handler forwards into it, and SendResultOut raises Result
        /// on it directly. Replacing it through LogEventSender redirects all later events, because
        /// the handlers read the field at call time.
        /// </summary>
        private LoggerEventSvc logEventSndr;
        /// <summary>
        /// Last LogItem produced by this device. Each new log call passes
        /// ResultItem.PercentComplete back in, so progress carries from one result to the next.
        /// OnPercentageUpdate keeps that figure current.
        /// </summary>
        public LogItem ResultItem { get; set; }

        /// <summary>
        /// Written into the UIRendering.Recipient of every CDXDataContract payload that passes
        /// through the handlers. Clear and InitializeInfo reset it to an empty string, so callers
        /// set it after any fill that clears the item.
        /// </summary>
        public string EventRecipient { get; set; }

        public bool SetAllDataToLocal { get; set; }

        /// <summary>
        /// Shared, long-lived contract that SendNotification rewrites on each call. InitializeInfo
        /// gives it fresh UIRendering, StateInfo and DeviceInfo objects, so the first notification
        /// has somewhere to write.
        /// </summary>
        public CDXDataContract DeviceDataContract { get; set; }

        /// <summary>
        /// Each *_index field caches the position in DeviceProperties of the item behind one typed
        /// property. The value -1 means no position is cached, and the getter then looks the item
        /// up by name on every read without storing what it finds; only the setters store a
        /// position. A cached position is only meaningful for the collection it was taken from,
        /// which is why Clear resets all of them.
        /// </summary>
        int name_index = -1;
        int deviceID_index = -1;
        int deviceInstanceID_index = -1;
        int deviceName_index = -1;
        int deviceHandle_index = -1;
        int pNPDeviceID_index = -1;
        int pNPClass_index = -1;
        int type_index = -1;
        int usb_path_index = -1;
        int portID_index = -1;
        int connectionPort_index = -1;
        int status_index = -1;
        int errorDescription_index = -1;
        int parent_list_index = -1;
        int child_list_index = -1;
        int parentHubIndex_index = -1;
        int subItemOf_index = -1;
        int firmwarePackageVersion_index = -1;
        int firmwareUpdateAvailable_index = -1;
        int classGuid_index = -1;
        int model_index = -1;
        int manufacturer_index = -1;
        int compatibleID_index = -1;
        int creationClassName_index = -1;
        int description_index = -1;
        int locationInfo_index = -1;
        int service_index = -1;
        int serialNumber_index = -1;
        int systemCreationClassName_index = -1;
        int hardwareID_index = -1;
        int caption_index = -1;
        int DUID_index = -1;
        int DockDUID_index = -1;
        int image_index = -1;

        #endregion PrivateMembers

        /// <summary>
        /// Uses the default log file under LocalApplicationData, as InitializeInfo does when given
        /// Constants.BlankSpace.
        /// </summary>
        public DeviceItem()
        {
            InitializeInfo();
        }

        /// <summary>
        /// Takes the identity fields from a DevItem. Setting DeviceID and then DeviceInstanceID
        /// each runs MakeDUID, but the explicit DUID assignment comes after both, so the DevItem's
        /// own DUID is what remains.
        /// </summary>
        public DeviceItem(DevItem devItem)
        {
            InitializeInfo();
            DeviceID = devItem.DeviceID;
            DeviceInstanceID = devItem.DeviceInstanceID;
            Name = devItem.Name;
            DUID = devItem.DUID;
            Type = devItem.Type;
        }

        /// <summary>
        /// new DeviceItem() binds to the parameterless constructor, because C# prefers the overload
        /// that needs no default arguments. This one therefore runs only when a log file name is
        /// passed.
        /// </summary>
        public DeviceItem(string logFilename = Constants.BlankSpace)
        {
            InitializeInfo(logFilename);
        }

        /// <summary>
        /// Builds a logger for the given file and then copies the other item through Copy, which
        /// clears this item first and recomputes DUID from the copied IDs.
        /// </summary>
        public DeviceItem(IDeviceItem inComing, string logFilename = Constants.BlankSpace)
        {
            InitializeInfo(logFilename);
            Copy(inComing);
        }

        /// <summary>
        /// Routes through ParseAndFillFromCIMData. A null collection leaves the item in its cleared
        /// state, with only the FirmwareUpdateAvailable entry that Clear writes.
        /// </summary>
        public DeviceItem(ItemProperties inComing, string logFilename = Constants.BlankSpace)
        {
            InitializeInfo(logFilename);
            ParseAndFillFromCIMData(inComing);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clear runs before the null test, so a null source leaves this item emptied and returns
        /// false. After Clear every cached index is -1, so the typed properties find the copied
        /// entries by name. MakeDUID then rebuilds DUID from the copied DeviceID and
        /// DeviceInstanceID, overriding any DUID entry the source carried when both IDs are
        /// non-empty.
        /// </summary>
        public bool Copy(IDeviceItem inComing)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            bool outValue = false;
            Clear();
            if (inComing != null)
            {
                outValue = true;
                DeviceProperties.Copy(inComing.DeviceProperties);
                MakeDUID();
            }
            return outValue;
        }

        /// <summary>
        /// Joins the two IDs with Punctuation.FormatSpace: IDs "A" and "B" give "A", then the
        /// separator, then "B". When either getter returns an empty string, for example because the
        /// entry was never set, DUID keeps whatever value it already had. It is called from both ID
        /// setters, so DUID follows whichever of them changed last.
        /// </summary>
        public void MakeDUID()
        {
            if (DeviceID != string.Empty && DeviceInstanceID != string.Empty)
            {
                DUID = DeviceID + Punctuation.FormatSpace + DeviceInstanceID;
            }
        }

        /// <summary>
        /// Order matters here. LogOut must exist before anything logs, handlers are attached before
        /// any event can fire, and DeviceProperties is created before Clear because Clear both
        /// empties the collection and writes the FirmwareUpdateAvailable entry into it.
        /// </summary>
        private void InitializeInfo(String logFilename = Constants.BlankSpace)
        {
            if (logFilename != Constants.BlankSpace)
            {
                LogOut = new LoggerEngine(LoggerInfo.Code, logFilename, RtnCDevices.Code);
            }
            else
            {
                // A file name equal to Constants.BlankSpace selects this default, which is the
                // LocalApplicationData folder joined with AppData.PathLogFileSE.
                LogOut = new LoggerEngine(LoggerInfo.Code, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppData.PathLogFileSE, RtnCDevices.Code);
            }
            EventRecipient = string.Empty;

            DeviceDataContract = new CDXDataContract();
            DeviceDataContract.CoreData.UIRendering = new UIRender();

            DeviceDataContract.CoreData.StateInfo = new StateInfo();
            DeviceDataContract.CoreData.DeviceInfo = new DeviceInfo();
            // Hooking both the logger and the controller to the same five handlers means events
            // from either source reach listeners on LogEventSender with the same recipient
            // stamping.
            LogOut.EventSender.Result += OnResult;
            LogOut.EventSender.Notify += OnNotify;
            LogOut.EventSender.Error += OnError;
            LogOut.EventSender.Warning += OnWarning;
            LogOut.EventSender.PercentageUpdate += OnPercentageUpdate;

            logEventSndr = new LoggerEventSvc();
            ResultItem = new LogItem();
            // A new controller is built for every item, so the registry lookups and Fusion calls
            // below work without further setup. Callers may swap it later through the
            // CurrentController property.
            CurrentController = new ControllerProvider(Constants.BlankSpace);
            CurrentController.LogEventSender.Result += OnResult;
            CurrentController.LogEventSender.Notify += OnNotify;
            CurrentController.LogEventSender.Error += OnError;
            CurrentController.LogEventSender.Warning += OnWarning;
            CurrentController.LogEventSender.PercentageUpdate += OnPercentageUpdate;

            DeviceProperties = new ItemProperties();
            Clear();
        }

        /// <summary>
        /// Empties the current collection in place rather than replacing it, then resets every
        /// cached index so no getter or setter reaches into the old positions. Fills that build a
        /// new collection call this first; any code that assigns DeviceProperties directly needs
        /// the same step before using the typed properties.
        /// </summary>
        public void Clear()
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            EventRecipient = string.Empty;
            DeviceProperties.Clear();

            name_index = -1;
            deviceID_index = -1;
            deviceInstanceID_index = -1;
            deviceName_index = -1;
            deviceHandle_index = -1;
            pNPDeviceID_index = -1;
            pNPClass_index = -1;
            type_index = -1;
            usb_path_index = -1;
            portID_index = -1;
            connectionPort_index = -1;
            status_index = -1;
            errorDescription_index = -1;
            parent_list_index = -1;
            child_list_index = -1;
            parentHubIndex_index = -1;
            subItemOf_index = -1;
            firmwarePackageVersion_index = -1;
            firmwareUpdateAvailable_index = -1;
            // After the reset, FirmwareUpdateAvailable is stored as the text of false rather than
            // left missing. It is stored by name so that no cached index points into a list that a
            // fill swaps in afterwards.
            SetProperty(DeviceTags.FirmwareAvailable, false.ToString(), CIMTags.StringType);
            classGuid_index = -1;
            model_index = -1;
            manufacturer_index = -1;
            compatibleID_index = -1;
            creationClassName_index = -1;
            description_index = -1;
            locationInfo_index = -1;
            service_index = -1;
            serialNumber_index = -1;
            systemCreationClassName_index = -1;
            hardwareID_index = -1;
            caption_index = -1;
            DUID_index = -1;
            DockDUID_index = -1;
            // NO_CHANGE is the starting state for every cleared item.
            ConnectionStatus = ConnectionStatus.NO_CHANGE;
            image_index = -1;
        }

        public ConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// Stamps EventRecipient onto the payload only when its DataType is exactly
        /// CDXDataContract; any other payload, including a subclass, passes unchanged. The stamping
        /// writes into the object the sender passed, so it sees the recipient too. OnResult,
        /// OnError and OnWarning follow the same pattern and differ only in which event they raise
        /// on logEventSndr.
        /// </summary>
        protected void OnNotify(object sender, LoggerEventArgs logArgs)
        {
            if (logArgs.ResultItem.DataType == typeof(CDXDataContract))
            {
                ((CDXDataContract)logArgs.ResultItem.Data).CoreData.UIRendering.Recipient = EventRecipient;
            }
            logEventSndr.OnNotify(logArgs);
        }

        protected void OnResult(object sender, LoggerEventArgs logArgs)
        {
            if (logArgs.ResultItem.DataType == typeof(CDXDataContract))
            {
                ((CDXDataContract)logArgs.ResultItem.Data).CoreData.UIRendering.Recipient = EventRecipient;
            }
            logEventSndr.OnResult(logArgs);
        }

        protected void OnError(object sender, LoggerEventArgs logArgs)
        {
            if (logArgs.ResultItem.DataType == typeof(CDXDataContract))
            {
                ((CDXDataContract)logArgs.ResultItem.Data).CoreData.UIRendering.Recipient = EventRecipient;
            }
            logEventSndr.OnError(logArgs);
        }

        protected void OnWarning(object sender, LoggerEventArgs logArgs)
        {
            if (logArgs.ResultItem.DataType == typeof(CDXDataContract))
            {
                ((CDXDataContract)logArgs.ResultItem.Data).CoreData.UIRendering.Recipient = EventRecipient;
            }
            logEventSndr.OnWarning(logArgs);
        }

        /// <summary>
        /// Besides stamping and forwarding, this handler records the incoming percentage in
        /// ResultItem. Later log calls read it from there, so progress reported by the logger or
        /// controller carries into the next result.
        /// </summary>
        protected void OnPercentageUpdate(object sender, LoggerEventArgs logArgs)
        {
            if (logArgs.ResultItem.DataType == typeof(CDXDataContract))
            {
                ((CDXDataContract)logArgs.ResultItem.Data).CoreData.UIRendering.Recipient = EventRecipient;
            }
            ResultItem.PercentComplete = logArgs.ResultItem.PercentComplete;
            logEventSndr.OnPercentageUpdate(logArgs);
        }

        /// <summary>
        /// Setting this replaces the channel that all five handlers and SendResultOut raise on.
        /// Listeners attached to the old sender stop receiving this item's events.
        /// </summary>
        public LoggerEventSvc LogEventSender { get => logEventSndr; set => logEventSndr = value; }

        public ItemProperties DeviceProperties { get; set; }

        /// <summary>
        /// Every registry lookup and every Fusion request goes through this controller. A null
        /// value makes those calls throw; DataOverwrite fills it only when it is null, while
        /// OverwriteExcludingConnections replaces it unconditionally.
        /// </summary>
        public IControllerProvider? CurrentController { get; set; }

        /// <summary>
        /// Hands this item, the command name and its data to a new ActionInterface and uses the
        /// LogItem it returns. The result is returned and also kept in ResultItem, so later log
        /// calls continue from its PercentComplete.
        /// </summary>
        public LogItem RunAction(string commandName, object inComingData)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);

            LogOut.Normal(10, String.Format(DeviceText.ActionRunMessage, commandName));

            ActionInterface actionInterface = new ActionInterface();
            LogItem logItem = actionInterface.RunAction(this, commandName, inComingData);

            // A NotImplemented outcome does not replace ResultItem. Instead, the existing
            // ResultItem keeps its log fields and percentage and receives an ActionReturn payload
            // with ResultText.Unsupported.
            if (logItem.LogMessage != OperationResult.NotImplemented)
            {
                ResultItem = logItem;
            }
            else
            {
                ResultItem.DataType = typeof(ActionReturn);
                ResultItem.Data = new ActionReturn(null, null, ResultText.Unsupported);
            }

            return ResultItem;
        }

        /// <summary>
        /// True when the collection holds an entry with this name. It does not look at the cached
        /// indices.
        /// </summary>
        public bool PropertyExists(string propertyName)
        {
            return DeviceProperties.GetIndexByName(propertyName) != -1;
        }

        /// <summary>
        /// Stored under DeviceTags.DeviceName. Setting it caches the entry's position in
        /// name_index, which FillMissingDataFromRegistry reads to decide whether Name still needs a
        /// registry value.
        /// </summary>
        public string Name
        {
            get => GetPropertyByIndex(name_index, DeviceTags.DeviceName); set => name_index = SetPropertyByIndex(name_index, DeviceTags.DeviceName, value);
        }

        //What the class is in CIM_Base
        public string ClassName
        {
            get => DeviceProperties.ClassName; set => DeviceProperties.ClassName = value;
        }

        public string DeviceID
        {
            get => GetPropertyByIndex(deviceID_index, DeviceTags.DeviceID);
            // Each assignment recomputes DUID. SplitOutDeviceAndInstanceIDsAndSetDUID therefore
            // sees DUID change twice and finishes with a final explicit MakeDUID.
            set { deviceID_index = SetPropertyByIndex(deviceID_index, DeviceTags.DeviceID, value); MakeDUID(); }
        }

        public string DeviceInstanceID
        {
            get => GetPropertyByIndex(deviceInstanceID_index, DeviceTags.DeviceInstanceID);
            set { deviceInstanceID_index = SetPropertyByIndex(deviceInstanceID_index, DeviceTags.DeviceInstanceID, value); MakeDUID(); }
        }

        /// <summary>
        /// Despite its name, this property reads and writes the DeviceTags.DeviceDescription entry,
        /// not DeviceTags.DeviceName, which belongs to Name.
        /// </summary>
        public string DeviceName
        {
            get => GetPropertyByIndex(deviceName_index, DeviceTags.DeviceDescription); set => deviceName_index = SetPropertyByIndex(deviceName_index, DeviceTags.DeviceDescription, value);
        }

        /// <summary>
        /// Returns 0 when the entry is missing, because GetProperty then yields an empty string,
        /// and also whenever the stored value's ReturnAsType result is not exactly a UInt32.
        /// </summary>
        public UInt32 DevInst
        {
            get
            {
                UInt32 outValue = 0;
                object value = GetProperty(DeviceTags.DevInst);
                if (value.GetType() == typeof(UInt32))
                {
                    outValue = (UInt32)value;
                }
                return outValue;
            }
            // Stored as text tagged with DeviceTags.UInt32Type, so the getter depends on
            // ReturnAsType turning that text back into a UInt32.
            set => SetProperty(DeviceTags.DevInst, value.ToString(), DeviceTags.UInt32Type);
        }

        public IntPtr DevHandle
        {
            // A handle that was never set reads as IntPtr.Zero.
            get => GetPropertyByIndex(deviceHandle_index) is long handle ? new(handle) : IntPtr.Zero;
            // The handle is stored as its 64-bit integer text with DeviceTags.IntPtrType. The
            // getter uses the overload without a name fallback, so after Clear the handle reads as
            // IntPtr.Zero until this setter runs again, even if the collection holds a DevHandle
            // entry.
            set => deviceHandle_index = SetPropertyByIndex(deviceHandle_index, DeviceTags.DevHandle, value.ToInt64(), DeviceTags.IntPtrType);
        }

        /// <summary>
        /// Path lives on the collection itself, not as a named entry. All instance-path registry
        /// lookups and the guard in FillMissingDataFromRegistry key on it.
        /// </summary>
        public string Path
        {
            get => DeviceProperties.Path;
            set => DeviceProperties.Path = value;
        }

        public string PNPDeviceID
        {
            get => GetPropertyByIndex(pNPDeviceID_index, DeviceTags.PNPDeviceID); set => pNPDeviceID_index = SetPropertyByIndex(pNPDeviceID_index, DeviceTags.PNPDeviceID, value);
        }

        public string PNPClass
        {
            get => GetPropertyByIndex(pNPClass_index, DeviceTags.PNPClass); set => pNPClass_index = SetPropertyByIndex(pNPClass_index, DeviceTags.PNPClass, value);
        }

        public string Type
        {
            get => GetPropertyByIndex(type_index, DeviceTags.Type); set => type_index = SetPropertyByIndex(type_index, DeviceTags.Type, value);
        }

        public string SerialNumber
        {
            get => GetPropertyByIndex(serialNumber_index, DeviceTags.SerialNumber); set => serialNumber_index = SetPropertyByIndex(serialNumber_index, DeviceTags.SerialNumber, value);
        }

        public string UsbPath
        {
            get => GetPropertyByIndex(usb_path_index, DeviceTags.HubPath); set => usb_path_index = SetPropertyByIndex(usb_path_index, DeviceTags.HubPath, value);
        }

        public string PortID
        {
            get => GetPropertyByIndex(portID_index, DeviceTags.PortId); set => portID_index = SetPropertyByIndex(portID_index, DeviceTags.PortId, value);
        }

        public string ConnectionPort
        {
            get => GetPropertyByIndex(connectionPort_index, DeviceTags.ConnectionPort); set => connectionPort_index = SetPropertyByIndex(connectionPort_index, DeviceTags.ConnectionPort, value);
        }

        public string Status
        {
            get => GetPropertyByIndex(status_index, DeviceTags.Status); set => status_index = SetPropertyByIndex(status_index, DeviceTags.Status, value);
        }

        public string ErrorDescription
        {
            get => GetPropertyByIndex(errorDescription_index, DeviceTags.ErrorDescription); set => errorDescription_index = SetPropertyByIndex(errorDescription_index, DeviceTags.ErrorDescription, value);
        }

        /// <summary>
        /// Uses DeviceTags.DevDataParentIDList, which is a different tag from DevParentIDList
        /// written by ParseAndFillFromDictionaryData. The two lists are kept separately. A missing
        /// entry reads as a zero-length array.
        /// </summary>
        public string[] ParentIDList
        {
            get => GetPropertyArrayByIndex(parent_list_index, DeviceTags.DevDataParentIDList);
            set => parent_list_index = SetPropertyArrayByIndex(parent_list_index, DeviceTags.DevDataParentIDList, value);
        }

        public string[] ChildIDList
        {
            get => GetPropertyArrayByIndex(child_list_index, DeviceTags.DevDataChildIDList);
            set => child_list_index = SetPropertyArrayByIndex(child_list_index, DeviceTags.DevDataChildIDList, value);
        }

        public string ParentHubIndex
        {
            get => GetPropertyByIndex(parentHubIndex_index, DeviceTags.ParentHubIndex); set => parentHubIndex_index = SetPropertyByIndex(parentHubIndex_index, DeviceTags.ParentHubIndex, value);
        }

        public string SubItemOf
        {
            get => GetPropertyByIndex(subItemOf_index, DeviceTags.SubItemOf); set => subItemOf_index = SetPropertyByIndex(subItemOf_index, DeviceTags.SubItemOf, value);
        }

        public string FirmwarePackageVersion
        {
            get => GetPropertyByIndex(firmwarePackageVersion_index, DeviceTags.FirmwareVersion); set => firmwarePackageVersion_index = SetPropertyByIndex(firmwarePackageVersion_index, DeviceTags.FirmwareVersion, value);
        }
        /// <summary>
        /// After Clear this reads the text of false, because Clear writes that entry by name. A
        /// fill that builds a new collection replaces it with whatever the new source carries, or
        /// with nothing.
        /// </summary>
        public string FirmwareUpdateAvailable
        {
            get => GetPropertyByIndex(firmwareUpdateAvailable_index, DeviceTags.FirmwareAvailable); set => firmwareUpdateAvailable_index = SetPropertyByIndex(firmwareUpdateAvailable_index, DeviceTags.FirmwareAvailable, value);
        }

        public string ClassGUID
        {
            get => GetPropertyByIndex(classGuid_index, DeviceTags.ClassGUID); set => classGuid_index = SetPropertyByIndex(classGuid_index, DeviceTags.ClassGUID, value);
        }

        public string Model
        {
            get => GetPropertyByIndex(model_index, DeviceTags.Model); set => model_index = SetPropertyByIndex(model_index, DeviceTags.Model, value);
        }

        public string Manufacturer
        {
            get => GetPropertyByIndex(manufacturer_index, DeviceTags.Manufacturer); set => manufacturer_index = SetPropertyByIndex(manufacturer_index, DeviceTags.Manufacturer, value);
        }

        public string[] CompatibleIDs
        {
            get => GetPropertyArrayByIndex(compatibleID_index, DeviceTags.CompatibleID);
            set => compatibleID_index = SetPropertyArrayByIndex(compatibleID_index, DeviceTags.CompatibleID, value);
        }

        public string CreationClassName
        {
            get => GetPropertyByIndex(creationClassName_index, DeviceTags.CreationClassName); set => creationClassName_index = SetPropertyByIndex(creationClassName_index, DeviceTags.CreationClassName, value);
        }

        public string Description
        {
            get => GetPropertyByIndex(description_index, DeviceTags.Description); set => description_index = SetPropertyByIndex(description_index, DeviceTags.Description, value);
        }

        public string LocationInfo
        {
            get => GetPropertyByIndex(locationInfo_index, DeviceTags.LocationInformation); set => locationInfo_index = SetPropertyByIndex(locationInfo_index, DeviceTags.LocationInformation, value);
        }
        public string Service
        {
            get => GetPropertyByIndex(service_index, DeviceTags.Service); set => service_index = SetPropertyByIndex(service_index, DeviceTags.Service, value);
        }

        public string SystemCreationClassName
        {
            get => GetPropertyByIndex(systemCreationClassName_index, DeviceTags.SystemCreationClassName); set => systemCreationClassName_index = SetPropertyByIndex(systemCreationClassName_index, DeviceTags.SystemCreationClassName, value);
        }

        public string[] HardwareIDs
        {
            get => GetPropertyArrayByIndex(hardwareID_index, DeviceTags.HardwareID);
            set => hardwareID_index = SetPropertyArrayByIndex(hardwareID_index, DeviceTags.HardwareID, value);
        }

        //Here it is made up of DeviceID + DeviceInstanceID
        public string DUID
        {
            get => GetPropertyByIndex(DUID_index, DeviceTags.DUID);
            set => DUID_index = SetPropertyByIndex(DUID_index, DeviceTags.DUID, value);
        }

        public string Caption
        {
            get => GetPropertyByIndex(caption_index, DeviceTags.Caption); set => caption_index = SetPropertyByIndex(caption_index, DeviceTags.Caption, value);
        }

        /// <summary>
        /// ConvertToCDXModel places this value first in the outgoing property list when it is
        /// non-blank, ahead of the collection's own entries.
        /// </summary>
        public string DockDUID
        {
            get => GetPropertyByIndex(DockDUID_index, DeviceTags.DockDUID);
            set => DockDUID_index = SetPropertyByIndex(DockDUID_index, DeviceTags.DockDUID, value);
        }

        /// <summary>
        /// Stored under DeviceTags.Url.
        /// </summary>
        public string ImageURL
        {
            get => GetPropertyByIndex(image_index, DeviceTags.Url);
            set => image_index = SetPropertyByIndex(image_index, DeviceTags.Url, value);
        }

        /// <summary>
        /// Typed read with no name fallback. A -1 index yields an empty string; any other index
        /// must point into the current collection. That is why every swap of DeviceProperties
        /// follows Clear.
        /// </summary>
        protected object GetPropertyByIndex(int index)
        {
            object outValue = string.Empty;
            if (index != Constants.Invalid)
            {
                outValue = DeviceProperties[index].ReturnAsType();
            }
            return outValue;
        }

        /// <summary>
        /// Uses the cached index when set; otherwise it finds the entry by name for this read only
        /// and does not store the position. It returns the entry's Value text, or an empty string
        /// when the entry is absent.
        /// </summary>
        protected string GetPropertyByIndex(int index, string propertyName)
        {
            string outValue = string.Empty;
            if (index == Constants.Invalid && PropertyExists(propertyName))
            {
                index = DeviceProperties.GetIndexByName(propertyName);
            }

            if (index != Constants.Invalid)
            {
                outValue = DeviceProperties[index].Value;
            }
            return outValue;
        }


        /// <summary>
        /// Works the same way as the string overload but returns the entry's ValueArray, or a
        /// zero-length array when the entry is absent.
        /// </summary>
        protected string[] GetPropertyArrayByIndex(int index, string propertyName)
        {
            string[] outValue = new string[Quantity.Zero];
            if (index == Constants.Invalid && PropertyExists(propertyName))
            {
                index = DeviceProperties.GetIndexByName(propertyName);
            }
            if (index != Constants.Invalid)
            {
                outValue = DeviceProperties[index].ValueArray;
            }
            return outValue;
        }

        /// <summary>
        /// On first use the index is -1: SetProperty creates the entry with valueType, or updates
        /// an entry already stored under that name, and the position is looked up and returned for
        /// the caller to cache. For example, with eight entries present the first DevHandle set
        /// adds one and returns 8; later sets write straight to entry 8. An existing entry has only
        /// its Value rewritten, not its Type. A null or empty name logs an error and returns the
        /// index unchanged.
        /// </summary>
        protected int SetPropertyByIndex(int index, string propertyName, object inComing, string valueType)
        {
            if (propertyName != null && propertyName != string.Empty)
            {
                if (index == Constants.Invalid)
                {
                    SetProperty(propertyName, inComing.ToString(), valueType);
                    index = DeviceProperties.GetIndexByName(propertyName);
                }
                else
                {
                    DeviceProperties[index].Value = inComing.ToString();
                }
            }
            else
            {
                LogOut.Error(0, Constants.BlankSpace);
            }
            return index;
        }

        /// <summary>
        /// String form of the setter above. Entries created here are typed CIMTags.StringType.
        /// Because SetProperty matches by name, an entry that already exists under that name is
        /// reused rather than added twice.
        /// </summary>
        protected int SetPropertyByIndex(int index, string propertyName, string inComing)
        {
            if (propertyName != null && propertyName != string.Empty)
            {
                if (index == Constants.Invalid)
                {
                    SetProperty(propertyName, inComing, CIMTags.StringType);
                    index = DeviceProperties.GetIndexByName(propertyName);
                }
                else
                {
                    DeviceProperties[index].Value = inComing;
                }
            }
            else
            {
                LogOut.Error(0, Constants.BlankSpace);
            }
            return index;
        }

        /// <summary>
        /// Array form. The first call goes through SetPropertyArray, which either adds a
        /// string-array entry or replaces the ValueArray of the entry already stored under that
        /// name. Later calls write ValueArray through the cached position.
        /// </summary>
        protected int SetPropertyArrayByIndex(int index, string propertyName, string[] inComing)
        {
            if (propertyName != null && propertyName != string.Empty)
            {
                if (index == Constants.Invalid)
                {
                    SetPropertyArray(propertyName, inComing);
                    index = DeviceProperties.GetIndexByName(propertyName);
                }
                else
                {
                    DeviceProperties[index].ValueArray = inComing;
                }
            }
            else
            {
                LogOut.Error(0, Constants.BlankSpace);
            }
            return index;
        }

        /// <summary>
        /// Class-level registry lookups key on ClassGUID, so it must be filled first. The WFusion
        /// variant below passes the same key to the controller's Fusion counterpart.
        /// </summary>
        public object GetClassRegistryValue(string subKeyName)
        {
            return CurrentController.GetClassRegistryValue(ClassGUID, subKeyName);
        }

        public string GetClassRegistryValueWFusion(string subKeyName)
        {
            return CurrentController.GetClassRegistryValueWFusion(ClassGUID, subKeyName);
        }

        /// <summary>
        /// Instance-level lookups key on the collection's Path. The four methods from here down
        /// differ only in whether they return a raw object, text or a PropertyItem, and whether
        /// they go through the Fusion route.
        /// </summary>
        public object GetDeviceInstanceIDPathRegistryValue(string subKeyName)
        {
            return CurrentController.GetDeviceInstanceIDPathRegistryValue(DeviceProperties.Path, subKeyName);
        }

        public string GetDeviceInstanceIDPathRegistryValueWFusion(string subKeyName)
        {
            return CurrentController.GetDeviceInstanceIDPathRegistryValueWFusion(DeviceProperties.Path, subKeyName);
        }

        public PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistry(string subKeyName)
        {
            return CurrentController.GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceProperties.Path, subKeyName);
        }

        public PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(string subKeyName)
        {
            return CurrentController.GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceProperties.Path, subKeyName);
        }

        /// <summary>
        /// Reads a flat dictionary keyed by DeviceTags names, in which a missing key yields an
        /// empty string. Values go three ways: through typed setters, which cache positions;
        /// straight into the collection with Add as string entries; or onto the collection's own
        /// fields. DeviceID and DeviceInstanceID are added directly rather than through their
        /// setters, so MakeDUID does not run during this fill. The collection is not cleared first.
        /// </summary>
        public void ParseAndFillFromDictionaryData(IDictionary<string, string> inComingDictionary)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);

            LogOut.Dbg1(0, DeviceText.DeviceNameSubEventBase);
            Name = GetDictionaryValue(inComingDictionary, DeviceTags.DeviceName);
            LogOut.Dbg1(0, String.Format(DeviceText.DeviceNameSetMessageBase, Name));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.DeviceDesc, GetDictionaryValue(inComingDictionary, DeviceTags.DeviceDesc)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceDescriptionSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.DeviceDesc)));

            Caption = GetDictionaryValue(inComingDictionary, DeviceTags.Caption);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceCaptionSetMessageBase, Caption));

            ClassGUID = GetDictionaryValue(inComingDictionary, DeviceTags.ClassGUID);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceClassGUIDSetMessageBase, ClassGUID));

            DeviceProperties.ClassName = GetDictionaryValue(inComingDictionary, DeviceTags.ClassName);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceClassNameSetMessageBase, DeviceProperties.ClassName));

            // Array values arrive as numbered keys. FillSubTable gathers the name followed by
            // Punctuation.ParentIndex and 0, then 1, and so on until the first gap.
            CompatibleIDs = FillSubTable(inComingDictionary, DeviceTags.CompatibleID).ConvertIListToStringArray();
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceCompatibleIDsSetMessageBase, CompatibleIDs.Length));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.ConfigManagerErrorCode, GetDictionaryValue(inComingDictionary, DeviceTags.ConfigManagerErrorCode)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceConfigManagerUserConfigSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.ConfigManagerErrorCode)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.ConfigFlags, GetDictionaryValue(inComingDictionary, DeviceTags.ConfigFlags)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceConfigFlagsSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.ConfigFlags)));

            CreationClassName = GetDictionaryValue(inComingDictionary, DeviceTags.CreationClassName);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceCreationClassNameSetMessageBase, CreationClassName));

            Description = GetDictionaryValue(inComingDictionary, DeviceTags.Description);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceDescriptionSetMessageBase, Description));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.DeviceID, GetDictionaryValue(inComingDictionary, DeviceTags.DeviceID)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceIDSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.DeviceID)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.DeviceInstanceID, GetDictionaryValue(inComingDictionary, DeviceTags.DeviceInstanceID)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceInstanceIDSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.DeviceInstanceID)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.DeviceDescription, GetDictionaryValue(inComingDictionary, DeviceTags.DeviceDescription)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceNameSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.DeviceDescription)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.DevInst, GetDictionaryValue(inComingDictionary, DeviceTags.DevInst)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceDevInstSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.DevInst)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.ErrorControl, GetDictionaryValue(inComingDictionary, DeviceTags.ErrorControl)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceErrorControlSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.ErrorControl)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.ErrorDescription, GetDictionaryValue(inComingDictionary, DeviceTags.ErrorDescription)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceErrorDescriptionSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.ErrorDescription)));

            HardwareIDs = FillSubTable(inComingDictionary, DeviceTags.HardwareID).ConvertIListToStringArray();
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceHardwareIDsSetMessageBase, HardwareIDs.Length));

            // Convert.ToBoolean accepts only "True" or "False" text, in any case; the empty string
            // returned for a missing key raises FormatException. The dictionary must therefore
            // carry IsClass, IsInstance and IsSingleton.
            DeviceProperties.IsClass = Convert.ToBoolean(GetDictionaryValue(inComingDictionary, DeviceTags.IsClass));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceIsClassSetMessageBase, DeviceProperties.IsClass));

            DeviceProperties.IsInstance = Convert.ToBoolean(GetDictionaryValue(inComingDictionary, DeviceTags.IsInstance));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceIsInstanceSetMessageBase, DeviceProperties.IsInstance));

            DeviceProperties.IsSingleton = Convert.ToBoolean(GetDictionaryValue(inComingDictionary, DeviceTags.IsSingleton));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceIsSingletonSetMessageBase, DeviceProperties.IsSingleton));

            Manufacturer = GetDictionaryValue(inComingDictionary, DeviceTags.Manufacturer);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceManufacturerSetMessageBase, Manufacturer));

            Model = GetDictionaryValue(inComingDictionary, DeviceTags.Model);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceModelSetMessageBase, Model));

            DeviceProperties.NamespacePath = GetDictionaryValue(inComingDictionary, DeviceTags.NamespacePath);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceNamespacePathSetMessageBase, DeviceProperties.NamespacePath));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.ParentDevice, GetDictionaryValue(inComingDictionary, DeviceTags.ParentDevice)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceParentDeviceSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.ParentDevice)));

            DeviceProperties.Path = GetDictionaryValue(inComingDictionary, DeviceTags.Path);
            LogOut.Dbg2(0, String.Format(DeviceText.DevicePathSetMessageBase, DeviceProperties.Path));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.PNPClass, GetDictionaryValue(inComingDictionary, DeviceTags.PNPClass)));
            LogOut.Dbg2(0, String.Format(DeviceText.DevicePNPClassSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.PNPClass)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.PNPDeviceID, GetDictionaryValue(inComingDictionary, DeviceTags.PNPDeviceID)));
            LogOut.Dbg2(0, String.Format(DeviceText.DevicePNPDeviceIDSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.PNPDeviceID)));

            // Child and parent lists are stored under DevChildrenIDList and DevParentIDList. These
            // are not the DevDataChildIDList and DevDataParentIDList tags used by ChildIDList and
            // ParentIDList.
            DeviceProperties.Add(MakeFromNameAndSubTable(DeviceTags.DevChildrenIDList, FillSubTable(inComingDictionary, DeviceTags.DevChildrenIDList)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceChildrenIDListCountMessageBase, DeviceProperties.GetValueArrayByName(DeviceTags.DevChildrenIDList).Length));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.ProblemCode, GetDictionaryValue(inComingDictionary, DeviceTags.ProblemCode)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceProblemCodeSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.ProblemCode)));

            DeviceProperties.RelativePath = GetDictionaryValue(inComingDictionary, DeviceTags.RelativePath);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceRelativePathSetMessageBase, DeviceProperties.RelativePath));

            DeviceProperties.Server = GetDictionaryValue(inComingDictionary, DeviceTags.Server);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceServerSetMessageBase, DeviceProperties.Server));

            Service = GetDictionaryValue(inComingDictionary, DeviceTags.Service);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceServiceSetMessageBase, Service));

            Status = GetDictionaryValue(inComingDictionary, DeviceTags.Status);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceStatusSetMessageBase, Status));

            SystemCreationClassName = GetDictionaryValue(inComingDictionary, DeviceTags.SystemCreationClassName);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceSystemCreationClassNameSetMessageBase, SystemCreationClassName));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.SystemName, GetDictionaryValue(inComingDictionary, DeviceTags.SystemName)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceSystemNameSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.SystemName)));

            DeviceProperties.Add(MakeFromNameAndValue(DeviceTags.Type, GetDictionaryValue(inComingDictionary, DeviceTags.Type)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceTypeSetMessageBase, DeviceProperties.GetValueByName(DeviceTags.Type)));

            DeviceProperties.Add(MakeFromNameAndSubTable(DeviceTags.DevParentIDList, FillSubTable(inComingDictionary, DeviceTags.DevParentIDList)));
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceParentListCountMessageBase, DeviceProperties.GetValueArrayByName(DeviceTags.DevParentIDList).Length));
        }

        /// <summary>
        /// A null dictionary or a missing key both give an empty string, so callers can assign the
        /// result without checking.
        /// </summary>
        protected string GetDictionaryValue(IDictionary<string, string> inComingDictionary, string keyName)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            string outValue = string.Empty;
            if (inComingDictionary != null && inComingDictionary.ContainsKey(keyName))
            {
                outValue = inComingDictionary[keyName];
            }
            return outValue;
        }

        /// <summary>
        /// Collects the values stored under the key name followed by Punctuation.ParentIndex and a
        /// counter from 0, stopping at the first counter with no entry. For example, with entries
        /// at 0, 1 and 3, it returns two values and ignores 3. Unlike GetDictionaryValue, it does
        /// not test for null, so the dictionary must be non-null.
        /// </summary>
        protected IList<string> FillSubTable(IDictionary<string, string> inComingDictionary, string keyName)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            bool keepgoing = true;
            int counter = 0;
            StringBuilder tempTag;
            IList<string> outValue = new List<string>();
            while (keepgoing)
            {
                tempTag = new(keyName);
                tempTag.Append(Punctuation.ParentIndex);
                tempTag.Append(counter.ToString());
                if (inComingDictionary.ContainsKey(tempTag.ToString()))
                {
                    outValue.Add(inComingDictionary[tempTag.ToString()]);
                    counter++;
                }
                else
                {
                    keepgoing = false;
                }
            }
            return outValue;
        }

        /// <summary>
        /// A null object leaves the item untouched. Otherwise the WMI object becomes a new
        /// collection, and FillMetaDataFromParseOfRawData splits the IDs and pulls missing values
        /// from the registry.
        /// </summary>
        public void ParseAndFillFromCIMData(ManagementObject inComingManagementObj)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            if (inComingManagementObj != null)
            {
                LogOut.Dbg1(0, DeviceText.DevicePropertiesSubEventDCIM);
                // Clear resets every cached index, so a refill finds no index into the old collection.
                Clear();
                DeviceProperties = new ItemProperties(inComingManagementObj);
                // Runs only after the swap because it reads DeviceID from the new collection, and
                // it needs Path from that collection for the registry fill.
                FillMetaDataFromParseOfRawData();
                LogOut.Dbg1(0, String.Format(DeviceText.FillCompleteXMessage, DeviceProperties.GetValueByName(DeviceTags.DUID)));
            }
        }


        /// <summary>
        /// Same fill as the ManagementObject overload, but the new collection is built from an
        /// existing ItemProperties.
        /// </summary>
        public void ParseAndFillFromCIMData(ItemProperties inComingIP)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            if (inComingIP != null)
            {
                LogOut.Dbg1(0, DeviceText.DevicePropertiesSubEventIP);
                // Clear resets every cached index, so a refill finds no index into the old collection.
                Clear();
                DeviceProperties = new ItemProperties(inComingIP);
                FillMetaDataFromParseOfRawData();
                LogOut.Dbg1(0, String.Format(DeviceText.FillCompleteXMessage, DeviceProperties.GetValueByName(DeviceTags.DUID)));
            }
        }

        /// <summary>
        /// Both IDs must be non-empty, or the method returns false without touching anything. It
        /// reads the whole Win32_PnPEntity table, looks for the row whose PNPDeviceID matches DUID
        /// and, on a match, rebuilds the collection from that row and fills gaps from the registry.
        /// With no match it returns false and leaves the current data in place.
        /// </summary>
        public bool ResetAndFillAllDeviceProperties()
        {
            ICimProvider cimTables = new CIMProvider();

            int counter = Quantity.Zero;
            bool complete = false;
            if (DeviceID != string.Empty && DeviceInstanceID != string.Empty)
            {
                MakeDUID();
                // The whole table is fetched on each call and scanned in order. The cost grows
                // with the number of PnP devices.
                IList<ManagementObject> allTable = cimTables.GetManagementObjectDataFromTable(CIMData.CIMTables[CIMTags.PnPEntityKey], CIMTags.Win32_PnPEntity);

                while (!complete && counter < allTable.Count)
                {
                    // Matching ignores case on both sides. The first matching row wins and ends
                    // the loop: with a match at row 12, counter reaches 13 and complete stops the
                    // scan.
                    if (DUID.ToLower() == ((string)allTable[counter].GetPropertyValue(DeviceTags.PNPDeviceID)).ToLower())
                    {
                        Clear();
                        DeviceProperties = new ItemProperties(allTable[counter]);
                        // The new collection brings WMI's combined DeviceID, so it is split again
                        // and DUID is rebuilt from the two parts.
                        SplitOutDeviceAndInstanceIDsAndSetDUID();
                        complete = true;
                    }
                    counter++;
                }

                // The registry fill runs only for a matched device, because it relies on the Path
                // of the new collection.
                if (complete)
                {
                    FillMissingDataFromRegistry();
                }
            }

            return complete;
        }

        /// <summary>
        /// Needs both IDs. The registry ClassGUID for the instance path is stored even when it is
        /// InformationalMessage.NotFound; only a found value returns true and runs the rest of the
        /// registry fill.
        /// </summary>
        public bool CollectDataFromRegistryOnly()
        {
            bool outValue = false;
            if (DeviceID != string.Empty && DeviceInstanceID != string.Empty)
            {
                ClassGUID = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.ClassGUID).Value;
                LogOut.Dbg2(0, String.Format(DeviceText.DeviceRegistryClassGuidMessageBase, ClassGUID));
                if (ClassGUID != InformationalMessage.NotFound)
                {
                    outValue = true;
                    FillMissingDataFromRegistry();
                }
            }

            return outValue;
        }

        /// <summary>
        /// Splitting comes first so DeviceID, DeviceInstanceID and DUID hold their final values
        /// before the registry is consulted.
        /// </summary>
        private void FillMetaDataFromParseOfRawData()
        {
            SplitOutDeviceAndInstanceIDsAndSetDUID();
            FillMissingDataFromRegistry();
        }

        /// <summary>
        /// The combined value is captured before either setter runs. DeviceID is overwritten on the
        /// next line, and DeviceInstanceID has to be cut from the original combined text. Reversing
        /// the two assignments would lose it.
        /// </summary>
        protected void SplitOutDeviceAndInstanceIDsAndSetDUID()
        {
            string combinedID = DeviceID;
            DeviceInstanceID = Formatting.CollectDeviceInstanceID(combinedID);
            DeviceID = Formatting.CollectOnlyDeviceID(combinedID);
            MakeDUID();
        }

        /// <summary>
        /// The block below runs only when Path holds a real path. Each value is fetched only when
        /// no entry of that name exists yet, so data from WMI or an earlier fill is never replaced.
        /// The exception is Name, which is always reassigned.
        /// </summary>
        protected void FillMissingDataFromRegistry()
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            if (Path != null && Path != string.Empty && Path != InformationalMessage.PathNotFound)
            {
                PropertyItem tempPI;
                // name_index is -1 whenever Name has not been assigned through its setter since
                // the last Clear. In that case the registry device name is added as its own entry
                // and also copied into Name. Otherwise Name is overwritten with Caption.
                if (name_index == Constants.Invalid)
                {
                    tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.RegistryDeviceName);
                    DeviceProperties.Add(tempPI);
                    Name = tempPI.Value;
                }
                else
                {
                    Name = Caption;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.ClassGUID) == Constants.Invalid)
                {
                    ClassGUID = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.ClassGUID).Value;
                }
                if (DeviceProperties.GetIndexByName(DeviceTags.CompatibleID) == Constants.Invalid)
                {
                    CompatibleIDs = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.CompatibleID).ValueArray;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.Description) == Constants.Invalid)
                {
                    tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.Description);
                    // When the registry has no Description for this path, the FriendlyName entry
                    // is added in its place.
                    if (tempPI.Value == InformationalMessage.NotFound)
                    {
                        tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.FriendlyName);
                    }
                    DeviceProperties.Add(tempPI);
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.HardwareID) == Constants.Invalid)
                {
                    HardwareIDs = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.HardwareID).ValueArray;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.Manufacturer) == Constants.Invalid)
                {
                    // The ClassInstaller32 value is tried first and the Manufacturer value only
                    // when that one is NotFound. Whichever PropertyItem results is added as
                    // returned by the controller.
                    tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.ClassInstaller32);
                    if (tempPI.Value == InformationalMessage.NotFound)
                    {
                        tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.Manufacturer);
                    }
                    DeviceProperties.Add(tempPI);
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.Service) == Constants.Invalid)
                {
                    Service = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.Service).Value;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.DeviceDesc) == Constants.Invalid)
                {
                    DeviceProperties.Add(GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.DeviceDesc));
                }
            }

            // This step sits outside the Path guard. It runs whenever a ClassGUID entry exists
            // without a PNPClass entry, and looks PNPClass up by the instance path.
            if (DeviceProperties.GetIndexByName(DeviceTags.ClassGUID) != Constants.Invalid && DeviceProperties.GetIndexByName(DeviceTags.PNPClass) == Constants.Invalid)
            {
                PNPClass = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.PNPClass).Value;
            }
        }

        /// <summary>
        /// Mirrors FillMissingDataFromRegistry step for step, with the same conditions and
        /// fallbacks, but sends most lookups through the controller's Fusion route.
        /// </summary>
        protected void FillMissingDataFromRegistryWFusion()
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            if (Path != null && Path != string.Empty && Path != InformationalMessage.PathNotFound)
            {
                PropertyItem tempPI;
                if (name_index == Constants.Invalid)
                {
                    tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.RegistryDeviceName);
                    DeviceProperties.Add(tempPI);
                    Name = tempPI.Value;
                }
                else
                {
                    Name = Caption;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.ClassGUID) == Constants.Invalid)
                {
                    ClassGUID = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.ClassGUID).Value;
                }
                if (DeviceProperties.GetIndexByName(DeviceTags.CompatibleID) == Constants.Invalid)
                {
                    CompatibleIDs = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.CompatibleID).ValueArray;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.Description) == Constants.Invalid)
                {
                    tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.Description);
                    if (tempPI.Value == InformationalMessage.NotFound)
                    {
                        tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.FriendlyName);
                    }
                    DeviceProperties.Add(tempPI);
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.HardwareID) == Constants.Invalid)
                {
                    HardwareIDs = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.HardwareID).ValueArray;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.Manufacturer) == Constants.Invalid)
                {
                    tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistry(DeviceTags.ClassInstaller32);
                    if (tempPI.Value == InformationalMessage.NotFound)
                    {
                        tempPI = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.Manufacturer);
                    }
                    DeviceProperties.Add(tempPI);
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.Service) == Constants.Invalid)
                {
                    Service = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.Service).Value;
                }

                if (DeviceProperties.GetIndexByName(DeviceTags.DeviceDesc) == Constants.Invalid)
                {
                    DeviceProperties.Add(GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.DeviceDesc));
                }
            }

            if (DeviceProperties.GetIndexByName(DeviceTags.ClassGUID) != Constants.Invalid && DeviceProperties.GetIndexByName(DeviceTags.PNPClass) == Constants.Invalid)
            {
                PNPClass = GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(DeviceTags.PNPClass).Value;
            }
        }

        /// <summary>
        /// The eight collection-level fields go first under their tag names, then every entry. A
        /// scalar entry becomes one key; an array entry becomes one key per element, formatted with
        /// SimpleIndexedModelMessage from name and position. Dictionary.Add throws
        /// ArgumentException when a key repeats, for example when an entry's name equals one of the
        /// eight tags.
        /// </summary>
        public IDictionary<string, string> ReturnDataAsDictionary()
        {
            LogOut.Dbg3(0, Constants.BlankSpace);

            IDictionary<string, string> outValue = new Dictionary<string, string>();
            outValue.Add(DeviceTags.ClassName, DeviceProperties.ClassName);
            outValue.Add(DeviceTags.IsClass, DeviceProperties.IsClass.ToString());
            outValue.Add(DeviceTags.IsInstance, DeviceProperties.IsInstance.ToString());
            outValue.Add(DeviceTags.IsSingleton, DeviceProperties.IsSingleton.ToString());
            outValue.Add(DeviceTags.NamespacePath, DeviceProperties.NamespacePath);
            outValue.Add(DeviceTags.Path, DeviceProperties.Path);
            outValue.Add(DeviceTags.RelativePath, DeviceProperties.RelativePath);
            outValue.Add(DeviceTags.Server, DeviceProperties.Server);

            // add device properties
            for (int i = 0; i < DeviceProperties.Count; i++)
            {
                // An array with three elements produces three keys built from the same entry name
                // with positions 0, 1 and 2.
                if (DeviceProperties[i].IsArray)
                {
                    for (int r = 0; r < DeviceProperties[i].ValueArray.Length; r++)
                    {
                        outValue.Add(string.Format(DeviceText.SimpleIndexedModelMessage, DeviceProperties[i].Name, r), DeviceProperties[i].ValueArray[r]);
                    }
                }
                else
                {
                    outValue.Add(DeviceProperties[i].Name, DeviceProperties[i].Value);
                }
            }
            return outValue;
        }

        /// <summary>
        /// Returns the entry's typed value through ReturnAsType, or an empty string when no entry
        /// has that name. Callers that cast the result must allow for the empty string.
        /// </summary>
        public object GetProperty(string propName)
        {
            object outValue = string.Empty;
            if (DeviceProperties.GetIndexByName(propName) != Constants.Invalid)
            {
                outValue = DeviceProperties.GetItemByName(propName).ReturnAsType();
            }
            return outValue;
        }

        /// <summary>
        /// A new entry is first built as a string entry, then its Type is replaced with cSharpType
        /// and its CIM type is derived from that. An existing entry keeps its type and has only
        /// Value replaced. Clear uses this to write the FirmwareAvailable entry.
        /// </summary>
        public void SetProperty(string propName, string inComingValueAsString, string cSharpType)
        {
            int index = DeviceProperties.GetIndexByName(propName);
            if (index == Constants.Invalid)
            {
                PropertyItem newProperty = MakeFromNameAndValue(propName, inComingValueAsString);
                newProperty.Type = cSharpType;
                newProperty.SetCimTypeFromType();
                DeviceProperties.Add(newProperty);
            }
            else
            {
                DeviceProperties[index].Value = inComingValueAsString;
            }
        }

        /// <summary>
        /// Adds a string-array entry when the name is new; otherwise it replaces only the
        /// ValueArray of the existing entry.
        /// </summary>
        public void SetPropertyArray(string propName, string[] inComingValueAsString)
        {
            int index = DeviceProperties.GetIndexByName(propName);
            if (index == Constants.Invalid)
            {
                DeviceProperties.Add(MakeFromNameAndSubTable(propName, inComingValueAsString));
            }
            else
            {
                DeviceProperties[index].ValueArray = inComingValueAsString;
            }
        }

        /// <summary>
        /// Every entry built here is typed as a CIM string, whatever the text holds.
        /// </summary>
        protected PropertyItem MakeFromNameAndValue(string name, string value)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            return new PropertyItem() { Name = name, Value = value, Type = CIMTags.StringType, CIMType = CIMTags.CIMStringType };
        }

        protected PropertyItem MakeFromNameAndSubTable(string name, IList<string> inComingList)
        {
            return MakeFromNameAndSubTable(name, ConvertStringListToArray(inComingList));
        }

        /// <summary>
        /// Array entries use the string-array C# type but the plain CIM string type. IsArray is
        /// what marks them as arrays for the readers in this class.
        /// </summary>
        protected PropertyItem MakeFromNameAndSubTable(string name, string[] inComingList)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            return new PropertyItem() { Name = name, IsArray = true, Type = CIMTags.StringArrayType, CIMType = CIMTags.CIMStringType, ValueArray = inComingList };
        }

        /// <summary>
        /// Copies element by element in order. An empty list gives a zero-length array; a null list
        /// throws when Count is read.
        /// </summary>
        protected string[] ConvertStringListToArray(IList<string> inComing)
        {
            int opt = Quantity.Zero;
            string[] outGoing = new string[inComing.Count];
            while (opt < inComing.Count)
            {
                outGoing[opt] = inComing[opt];
                opt++;
            }
            return outGoing;
        }

        /// <summary>
        /// Merges another item into this one. Its controller is adopted unconditionally. An
        /// incoming entry with a new name is added as a new PropertyItem built from it. An existing
        /// entry takes the incoming ValueArray only when the incoming Value is meaningful. The
        /// eight collection-level fields are then copied as they are, so Path and the rest always
        /// follow the source.
        /// </summary>
        public void OverwriteExcludingConnections(IDeviceItem inComing)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            int opt = Quantity.Zero;
            int idx = Quantity.Zero;
            if (inComing != null)
            {
                CurrentController = inComing.CurrentController;
                while (opt < inComing.DeviceProperties.Count)
                {
                    idx = DeviceProperties.GetIndexByName(inComing.DeviceProperties[opt].Name);
                    if (idx == Constants.Invalid)
                    {
                        DeviceProperties.Add(new PropertyItem(inComing.DeviceProperties[opt]));
                    }
                    else
                    {
                        // An entry is kept as it is when the incoming Value is empty or NotFound,
                        // or when it is one of the DevData parent and child lists. For example, a
                        // local Status of "OK" survives an incoming empty Status, while an
                        // incoming Model "X" replaces the local one.
                        if (inComing.DeviceProperties[opt].Value != string.Empty && inComing.DeviceProperties[opt].Value != InformationalMessage.NotFound && inComing.DeviceProperties[opt].Name != DeviceTags.DevDataParentIDList && inComing.DeviceProperties[opt].Name != DeviceTags.DevDataChildIDList)
                        {
                            DeviceProperties[idx].ValueArray = inComing.DeviceProperties[opt].ValueArray;
                        }
                    }
                    opt++;
                }
                // These fields are copied even when empty, unlike the entries above.
                DeviceProperties.ClassName = inComing.DeviceProperties.ClassName;
                DeviceProperties.IsClass = inComing.DeviceProperties.IsClass;
                DeviceProperties.IsInstance = inComing.DeviceProperties.IsInstance;
                DeviceProperties.IsSingleton = inComing.DeviceProperties.IsSingleton;
                DeviceProperties.NamespacePath = inComing.DeviceProperties.NamespacePath;
                DeviceProperties.Path = inComing.DeviceProperties.Path;
                DeviceProperties.RelativePath = inComing.DeviceProperties.RelativePath;
                DeviceProperties.Server = inComing.DeviceProperties.Server;
            }
        }

        /// <summary>
        /// Same merge as OverwriteExcludingConnections, but from a bare collection. The controller
        /// is left alone.
        /// </summary>
        public void OverwriteExcludingConnectionsFromIP(ItemProperties inComing)
        {
            LogOut.Dbg3(1, Constants.BlankSpace);
            int opt = Quantity.Zero;
            int idx = Quantity.Zero;
            if (inComing != null)
            {
                while (opt < inComing.Count)
                {
                    idx = DeviceProperties.GetIndexByName(inComing[opt].Name);
                    if (idx == Constants.Invalid)
                    {
                        DeviceProperties.Add(new PropertyItem(inComing[opt]));
                    }
                    else
                    {
                        if (inComing[opt].Value != string.Empty && inComing[opt].Value != InformationalMessage.NotFound && inComing[opt].Name != DeviceTags.DevDataParentIDList && inComing[opt].Name != DeviceTags.DevDataChildIDList)
                        {
                            DeviceProperties[idx].ValueArray = inComing[opt].ValueArray;
                        }
                    }
                    opt++;
                }
                DeviceProperties.ClassName = inComing.ClassName;
                DeviceProperties.IsClass = inComing.IsClass;
                DeviceProperties.IsInstance = inComing.IsInstance;
                DeviceProperties.IsSingleton = inComing.IsSingleton;
                DeviceProperties.NamespacePath = inComing.NamespacePath;
                DeviceProperties.Path = inComing.Path;
                DeviceProperties.RelativePath = inComing.RelativePath;
                DeviceProperties.Server = inComing.Server;
            }
        }

        /// <summary>
        /// Looser merge. The controller is adopted only when this item has none, the parent and
        /// child lists are overwritten like any other entry, and the collection-level fields such
        /// as Path are not copied.
        /// </summary>
        public void DataOverwrite(IDeviceItem inComing)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            int opt = Quantity.Zero;
            int idx = Quantity.Zero;
            if (inComing != null)
            {
                if (CurrentController == null)
                {
                    CurrentController = inComing.CurrentController;
                }
                while (opt < inComing.DeviceProperties.Count)
                {
                    idx = DeviceProperties.GetIndexByName(inComing.DeviceProperties[opt].Name);
                    if (idx == Constants.Invalid)
                    {
                        DeviceProperties.Add(new PropertyItem(inComing.DeviceProperties[opt]));
                    }
                    else if (inComing.DeviceProperties[opt].Value != string.Empty && inComing.DeviceProperties[opt].Value != InformationalMessage.NotFound)
                    {
                        DeviceProperties[idx].ValueArray = inComing.DeviceProperties[opt].ValueArray;
                    }
                    opt++;
                }
            }
        }

        /// <summary>
        /// Any codeName other than Constants.BlankSpace sets the type to Unassigned and skips
        /// classification. Otherwise the type comes from the lowercased PNPClass, refined by
        /// Service, DeviceID or Name in some branches, and anything unmatched becomes Unknown.
        /// </summary>
        public void SetInitialType(string codeName = Constants.BlankSpace)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            if (codeName != Constants.BlankSpace)
            {
                Type = DeviceTypes.Unassigned;
                return;
            }

            LogOut.Dbg2(0, String.Format(DeviceTypeText.SetInitialTypeStartMessageBase, DeviceID, PNPClass, Name));
            // A C# string switch compares ordinally and with case, so every DeviceTypeText case
            // label must be lowercase to match the lowercased PNPClass.
            switch (PNPClass.ToLower())
            {
                case DeviceTypeText.Monitor:
                    {
                        Type = DeviceTypes.Monitor;
                        break;
                    }
                case DeviceTypeText.Display:
                    {
                        Type = DeviceTypes.Display;
                        break;
                    }
                case DeviceTypeText.BIOS:
                    {
                        Type = DeviceTypes.BIOS;
                        break;
                    }
                case DeviceTypeText.HIDClass:
                    {
                        // Within the HID class, a name containing the FIDO marker, in any case,
                        // picks HIDFIDO, and every other name picks HID.
                        if (Name.ToLower().Contains(DeviceTypeText.FIDO))
                        {
                            Type = DeviceTypes.HIDFIDO;
                        }
                        else
                        {
                            Type = DeviceTypes.HID;
                        }
                        break;
                    }
                case DeviceTypeText.Keyboard:
                    {
                        Type = DeviceTypes.InputDevice;
                        break;
                    }
                case DeviceTypeText.Computer:
                    {
                        Type = DeviceTypes.Computer;
                        break;
                    }
                case DeviceTypeText.Mouse:
                    {
                        Type = DeviceTypes.Mouse;
                        break;
                    }
                case DeviceTypeText.Image:
                case DeviceTypeText.Camera:
                    {
                        Type = DeviceTypes.Camera;
                        break;
                    }
                case DeviceTypeText.Media:
                    {
                        // For the Media class only the five listed services give Audio; any other
                        // service, including an empty one, gives Unknown.
                        switch (Service.ToLower())
                        {
                            case DeviceTypeText.AudioService1:
                            case DeviceTypeText.AudioService2:
                            case DeviceTypeText.AudioService3:
                            case DeviceTypeText.AudioService4:
                            case DeviceTypeText.AudioService5:
                                {
                                    Type = DeviceTypes.Audio;
                                    break;
                                }
                            default:
                                {
                                    Type = DeviceTypes.Unknown;
                                    break;
                                }
                        }
                        break;
                    }
                case DeviceTypeText.USBGraphics:
                    {
                        // IntegratedGraphics results only when the service is the USB hub service
                        // and DeviceID contains the IntegratedService marker. Every other
                        // combination, including the ExternalService check, ends as
                        // ExternalGraphics.
                        if (Service.ToLower() == DeviceTypeText.UsbHub)
                        {
                            if (DeviceID.ToLower().Contains(DeviceTypeText.IntegratedService))
                            {
                                Type = DeviceTypes.IntegratedGraphics;
                            }
                            else if (DeviceID.ToLower().Contains(DeviceTypeText.ExternalService))
                            {
                                Type = DeviceTypes.ExternalGraphics;
                            }
                            else
                            {
                                Type = DeviceTypes.ExternalGraphics;
                            }
                        }
                        else
                        {
                            Type = DeviceTypes.ExternalGraphics;
                        }
                        break;
                    }
                case DeviceTypeText.Bluetooth:
                    {
                        Type = DeviceTypes.WirelessDevice;
                        break;
                    }
                case DeviceTypeText.EC:
                    {
                        Type = DeviceTypes.USBEC;
                        break;
                    }
                case DeviceTypeText.USBDevice:
                case DeviceTypeText.USB:
                    {
                        // For the USB device classes the service decides: Wireless gives USBProp,
                        // either composite hub service gives USBHub, and ExternalService gives
                        // integrated or external graphics by DeviceID.
                        switch (Service.ToLower())
                        {
                            case DeviceTypeText.Wireless:
                                {
                                    Type = DeviceTypes.USBProp;
                                    break;
                                }
                            case DeviceTypeText.UsbCompositeHubService:
                            case DeviceTypeText.UsbCompositeHubService1:
                                {
                                    Type = DeviceTypes.USBHub;
                                    break;
                                }
                            case DeviceTypeText.ExternalService:
                                {
                                    if (DeviceID.ToLower().Contains(DeviceTypeText.IntegratedService))
                                    {
                                        Type = DeviceTypes.IntegratedGraphics;
                                    }
                                    else
                                    {
                                        Type = DeviceTypes.ExternalGraphics;
                                    }
                                    break;
                                }
                            default:
                                {
                                    Type = DeviceTypes.Unknown;
                                    break;
                                }
                        }
                        break;
                    }
                case DeviceTypeText.Network:
                    {
                        Type = DeviceTypes.Network;
                        break;
                    }
                case DeviceTypeText.USBProperty:
                    {
                        // check service
                        switch (Service.ToLower())
                        {
                            case DeviceTypeText.USBController:
                                {
                                    Type = DeviceTypes.USBC;
                                    break;
                                }
                            case DeviceTypeText.DiagnosticsService1:
                            case DeviceTypeText.DiagnosticsService2:
                            case DeviceTypeText.DiagnosticsService3:
                            case DeviceTypeText.DiagnosticsService4:
                            case DeviceTypeText.DiagnosticsService5:
                            case DeviceTypeText.DiagnosticsService6:
                                {
                                    Type = DeviceTypes.Diagnostics;
                                    break;
                                }
                            case DeviceTypeText.IntelGraphicsService:
                                {
                                    Type = DeviceTypes.ExternalGraphics;
                                    break;
                                }
                            case DeviceTypeText.UsbHubService:
                                {
                                    Type = DeviceTypes.USBHub;
                                    break;
                                }
                            case DeviceTypeText.AudioService6:
                            case DeviceTypeText.AudioService7:
                                {
                                    Type = DeviceTypes.Audio;
                                    break;
                                }
                            default:
                                {
                                    // The tests run in order and the first match wins. A name
                                    // containing both the composite marker and the EC text becomes
                                    // USBCompositeHUB, because that test comes earlier. The
                                    // BillBoard check looks at both Name and DeviceID and gives
                                    // Audio.
                                    if (DeviceID.ToLower().Contains(DeviceTypeText.StorageEP) || DeviceID.ToLower().Contains(DeviceTypeText.Hub) || Name.ToLower().Contains(DeviceTypeText.CompositeMarker))
                                    {
                                        Type = DeviceTypes.USBCompositeHUB;
                                    }
                                    else if (Name.ToLower().Contains(DeviceTypeText.ControllerService))
                                    {
                                        Type = DeviceTypes.USBC;
                                    }
                                    else if (Name.ToLower().Contains(DeviceTypeText.EC))
                                    {
                                        Type = DeviceTypes.USBEC;
                                    }
                                    else if (Name.ToLower().Contains(DeviceTypeText.BillBoard) || DeviceID.ToLower().Contains(DeviceTypeText.BillBoard))
                                    {
                                        Type = DeviceTypes.Audio;
                                    }
                                    else if (Name.ToLower().Contains(DeviceTypeText.Wireless))
                                    {
                                        Type = DeviceTypes.USBProp;
                                    }
                                    else
                                    {
                                        Type = DeviceTypes.Unknown;
                                    }
                                    break;
                                }
                        }
                        break;
                    }
                case DeviceTypeText.Audio:
                    {
                        Type = DeviceTypes.Audio;
                        break;
                    }
                case DeviceTypeText.SoftwareComponent:
                    {
                        Type = DeviceTypes.SoftwareComponent;
                        break;
                    }
                // An empty PNPClass, which is what the getter returns when the entry is missing,
                // also lands here as Unknown.
                default:
                    {
                        Type = DeviceTypes.Unknown;
                        break;
                    }
            }
            LogOut.Dbg2(0, String.Format(DeviceTypeText.SetInitialTypeEndMessageBase, Type));
        }

        /// <summary>
        /// Public instance methods, including those inherited from object and the get_ and set_
        /// accessors of every public property, because DeclaredOnly is not requested.
        /// </summary>
        public System.Reflection.MethodInfo[] GetMethods()
        {
            return GetType().GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        }

        /// <summary>
        /// Copies the identity fields and Name into their own members. Every other entry goes into
        /// DeviceProperties, except the four excluded tags and any value equal to
        /// InformationalMessage.NotFound. Array entries go in as their arrays and scalars as their
        /// text. DUID is not excluded here, so it appears both as a field and as an entry when the
        /// collection holds it.
        /// </summary>
        public DeviceDataModel ConvertToJsonModel()
        {
            DeviceDataModel returnModel = new DeviceDataModel();
            returnModel.DeviceID = DeviceID;
            returnModel.DeviceInstanceID = DeviceInstanceID;
            returnModel.DUID = DUID;
            returnModel.DockDUID = DockDUID;
            returnModel.DeviceType = Type;
            returnModel.PortID = PortID;
            // Overloaded methods appear once per overload, so ParseAndFillFromCIMData, for
            // example, is listed twice.
            System.Reflection.MethodInfo[] methodInfoArray = GetMethods();
            int index = 0;
            string[] methodArray = new string[methodInfoArray.Length];
            foreach (System.Reflection.MethodInfo methodInfo in methodInfoArray)
            {
                methodArray[index] = methodInfo.Name;
                index++;
            }

            returnModel.Methods = methodArray;
            returnModel.Name = Name;
            foreach (PropertyItem prop in DeviceProperties.PropertyList)
            {
                // The DeviceName tag is skipped because its value already travels in
                // returnModel.Name.
                if (prop.Name != DeviceTags.DeviceID && prop.Name != DeviceTags.DeviceInstanceID && prop.Name != DeviceTags.Type && prop.Name != DeviceTags.DeviceName && prop.Value != InformationalMessage.NotFound)
                {
                    if (prop.IsArray)
                    {
                        returnModel.DeviceProperties.Add(prop.Name, prop.ValueArray);
                    }
                    else
                    {
                        returnModel.DeviceProperties.Add(prop.Name, prop.Value);
                    }
                }
            }
            return returnModel;
        }

        /// <summary>
        /// Does nothing unless CoreData and DeviceInfo are both present. Otherwise the item is
        /// cleared and rebuilt from the contract's property list, and the identity fields are then
        /// set through their setters.
        /// </summary>
        public void FillPropertiesFromCDXDataContract(CDXDataContract inComing)
        {
            if (inComing?.CoreData?.DeviceInfo != null)
            {
                Clear();
                DeviceProperties = new ItemProperties();
                // A null or empty Properties list still leaves the item cleared, with a fresh
                // collection that holds only what the setters below create.
                if (inComing.CoreData.DeviceInfo.DevProperties?.Properties?.Count > 0)
                {
                    foreach (DevProp prop in inComing.CoreData.DeviceInfo.DevProperties.Properties)
                    {
                        PropertyItem newItem = new PropertyItem();
                        newItem.Name = prop.Name;
                        newItem.Type = prop.Type;
                        newItem.IsArray = prop.IsArray;
                        if (prop.IsArray)
                        {
                            newItem.ValueArray = prop.ValueArray.ToArray<string>();
                        }
                        else
                        {
                            // A scalar property takes the first element of its ValueArray. With an
                            // empty list, the new item keeps the default Value of a new
                            // PropertyItem.
                            if (prop.ValueArray.Count > 0)
                            {
                                newItem.Value = prop.ValueArray[0];
                            }
                        }

                        DeviceProperties.PropertyList.Add(newItem);
                    }
                }

                // DeviceID and DeviceInstanceID each rebuild DUID through MakeDUID, but the
                // contract's DUID is assigned next and replaces it. Each setter finds an entry
                // already imported under the same name and updates it instead of adding a second
                // one.
                DeviceID = inComing.CoreData.DeviceInfo.DeviceID;
                DeviceInstanceID = inComing.CoreData.DeviceInfo.DeviceInstanceID;
                DUID = inComing.CoreData.DeviceInfo.DUID;
                Type = inComing.CoreData.DeviceInfo.Type;
                Name = inComing.CoreData.DeviceInfo.Name;
            }
        }

        /// <summary>
        /// Builds a new contract from the current state. DockDUID and PortID come first as
        /// single-value entries when non-blank. Every other entry follows unless it has one of the
        /// five identity tags or a NotFound value, or its name, ignoring case, is already in the
        /// list.
        /// </summary>
        public CDXDataContract ConvertToCDXModel()
        {
            CDXDataContract cdxDC = new CDXDataContract();
            cdxDC.CoreData = new CoreData();
            cdxDC.CoreData.DeviceInfo = new DeviceInfo();
            cdxDC.CoreData.DeviceInfo.DeviceID = DeviceID;
            cdxDC.CoreData.DeviceInfo.DeviceInstanceID = DeviceInstanceID;
            cdxDC.CoreData.DeviceInfo.DUID = DUID;
            cdxDC.CoreData.DeviceInfo.Type = Type;
            cdxDC.CoreData.DeviceInfo.Name = Name;
            cdxDC.CoreData.DeviceInfo.DevProperties = new DevProperties();
            cdxDC.CoreData.DeviceInfo.DevProperties.Properties = new List<DevProp>();

            // Adding DockDUID and PortID first means the loop below skips the collection's own
            // entries with those names. For example, a collection holding DockDUID and Model
            // yields DockDUID once, from the property, followed by Model.
            if (DockDUID != null && DockDUID.Trim().Length > 0)
            {
                DevProp temp = new DevProp();
                temp.Name = DeviceTags.DockDUID;
                temp.IsArray = false;
                temp.ValueArray = new List<string> { DockDUID };
                cdxDC.CoreData.DeviceInfo.DevProperties.Properties.Add(temp);
            }

            if (PortID != null && PortID.Trim().Length > 0)
            {
                DevProp temp = new DevProp();
                temp.Name = DeviceTags.PortId;
                temp.IsArray = false;
                temp.ValueArray = new List<string> { PortID };
                cdxDC.CoreData.DeviceInfo.DevProperties.Properties.Add(temp);
            }

            foreach (PropertyItem tempProp in this.DeviceProperties.PropertyList)
            {
                if (tempProp.Name != DeviceTags.DeviceID && tempProp.Name != DeviceTags.DeviceInstanceID && tempProp.Name != DeviceTags.Type && tempProp.Name != DeviceTags.DeviceName && tempProp.Name != DeviceTags.DUID && tempProp.Value != InformationalMessage.NotFound)
                {
                    // The duplicate check compares names ignoring case, so two entries whose names
                    // differ only in case produce a single DevProp.
                    if (cdxDC.CoreData.DeviceInfo.DevProperties.Properties.FindIndex(delegate (DevProp prop) { return prop.Name.ToLower() == tempProp.Name.ToLower(); }) < 0)
                    {
                        DevProp temp = new DevProp();
                        temp.Name = tempProp.Name;
                        temp.Type = tempProp.Type;
                        temp.IsArray = tempProp.IsArray;
                        temp.ValueArray = new List<string>();
                        if (tempProp.IsArray)
                        {
                            ((List<string>)temp.ValueArray).AddRange(tempProp.ValueArray);
                        }
                        else
                        {
                            temp.ValueArray.Add(tempProp.Value);
                        }
                        cdxDC.CoreData.DeviceInfo.DevProperties.Properties.Add(temp);
                    }
                }
            }
            return cdxDC;
        }

        /// <summary>
        /// Starts from an Informational, device-OK result and adjusts it from Status and
        /// ErrorDescription. It then logs a DeviceDataModel snapshot followed by a plain status
        /// line. The second log call's LogItem is what stays in ResultItem.
        /// </summary>
        public void HealthStatus()
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            LogSeverity newLevel = LogSeverity.Informational;
            string newMessage = OperationResult.DeviceOk;
            int eventID = 2;
            string status = Status;
            // A status equal to LoggerTags.Unknown, ignoring case, counts as unresponsive only
            // when the ConfigManagerErrorCode entry holds an empty string. Any recorded code keeps
            // the default outcome.
            if (status.ToLower() == LoggerTags.Unknown && DeviceProperties.GetValueByName(DeviceTags.ConfigManagerErrorCode) == "")
            {
                eventID = 20;
                newLevel = LogSeverity.Warning;
                newMessage = OperationResult.Unresponsive;
            }
            // A PnP error status with an unknown ErrorDescription stores the Problem text into
            // ErrorDescription and uses it as the message. The level and event ID stay as already
            // chosen.
            if (status.ToLower() == OperationResult.PnpError)
            {
                if (ErrorDescription.ToLower() == OperationResult.Unknown)
                {
                    ErrorDescription = OperationResult.Problem;
                    newMessage = OperationResult.Problem;
                }
            }

            // The snapshot is taken after ErrorDescription may have been rewritten above, so it
            // includes that change.
            ResultItem = LogOut.Log(newLevel, eventID, newMessage, ConvertToJsonModel(), typeof(DeviceDataModel), ResultItem.PercentComplete);
            ResultItem = LogOut.Normal(0, String.Format(DeviceText.DeviceHealthStatusMessage, DeviceID, Status), ResultItem.PercentComplete);
        }

        /// <summary>
        /// Writes the message fields and this device's identity into the shared DeviceDataContract,
        /// addressed to LoggerTags.UIDisplay. It lets uidata replace part or all of that contract,
        /// then sends a notification whose payload is a new CDXDataContract built from it.
        /// </summary>
        public void SendNotification(string messageID, string notifyType = "Notify", string message = Constants.BlankSpace, object uidata = null)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            LogOut.Dbg2(0, String.Format(DeviceText.DeviceNotificationMessage, messageID));

            // These assignments and the identity below are made before uidata is examined. A whole
            // CDXDataContract or CoreData passed as uidata replaces them, so the notification then
            // carries the caller's values instead.
            DeviceDataContract.CoreData.UIRendering.CategoryType = notifyType;
            DeviceDataContract.CoreData.UIRendering.MessageID = messageID;
            DeviceDataContract.CoreData.UIRendering.Message = message;
            DeviceDataContract.CoreData.UIRendering.Recipient = LoggerTags.UIDisplay;
            DeviceDataContract.CoreData.DeviceInfo.DeviceInstanceID = DeviceInstanceID;
            DeviceDataContract.CoreData.DeviceInfo.DUID = DUID;
            DeviceDataContract.CoreData.DeviceInfo.Name = Name;
            DeviceDataContract.CoreData.DeviceInfo.Type = Type;
            DeviceDataContract.CoreData.DeviceInfo.DeviceID = DeviceID;
            try
            {
                if (uidata != null)
                {
                    // Exact type matches are handled first. A CDXDataContract or CoreData passed
                    // in becomes part of this item's state by reference, so later calls to this
                    // method write into the caller's object.
                    if (uidata.GetType() == typeof(CDXDataContract) || uidata.GetType() == typeof(CoreData) || uidata.GetType() == typeof(UIRender))
                    {
                        string type = uidata.GetType().Name;
                        if (type == TypeNames.CDXDataContractTypeName)
                        {
                            DeviceDataContract = (CDXDataContract)uidata;
                        }
                        else if (type == TypeNames.CoreDataTypeName)
                        {
                            DeviceDataContract.CoreData = (CoreData)uidata;
                        }
                        else if (type == TypeNames.UIRenderTypeName)
                        {
                            DeviceDataContract.CoreData.UIRendering = (UIRender)uidata;
                        }
                    }
                    else if (uidata.ToString().Contains(TypeNames.CoreDataTypeName))
                    {
                        // Any uidata whose text contains the CoreData type name is taken as
                        // serialized CoreData. This check comes before the JSON-shape test below,
                        // so such a string never reaches that branch.
                        DeviceDataContract.CoreData = JsonConvert.DeserializeObject<CoreData>(uidata.ToString());
                    }
                    else if (uidata.ToString().Contains(MarkFor.UIRenderer))
                    {
                        DeviceDataContract.CoreData.UIRendering = JsonConvert.DeserializeObject<UIRender>(uidata.ToString());
                    }
                    else if (uidata.GetType() == typeof(string) && !string.IsNullOrWhiteSpace(uidata.ToString()) && ((uidata.ToString().StartsWith(MarkFor.JsonSquareStart) && uidata.ToString().EndsWith(MarkFor.JsonSquareEnd)) || (uidata.ToString().StartsWith(MarkFor.JsonCurlStart) && uidata.ToString().EndsWith(MarkFor.JsonCurlEnd))))
                    {
                        // this is a dump of a serialized ui render model, convert it now!
                        string convertMe = uidata.ToString();
                        // The JSON array or object is read as UIDisplayData, and each entry is
                        // copied field by field into a UIParameter. For example, three display
                        // entries give three parameters in the same order.
                        UIDisplayData uiDisplayData = JsonConvert.DeserializeObject<UIDisplayData>(convertMe);
                        UIParameter[] uiParameters = new UIParameter[uiDisplayData.UiDisplayData.Count];
                        for (int i = 0; i < uiDisplayData.UiDisplayData.Count; i++)
                        {
                            uiParameters[i] = new UIParameter();
                            uiParameters[i].ActionName = uiDisplayData.UiDisplayData[i].ActionName;
                            uiParameters[i].DataValues = uiDisplayData.UiDisplayData[i].DataValues;
                            uiParameters[i].Label = uiDisplayData.UiDisplayData[i].Label;
                            uiParameters[i].Type = uiDisplayData.UiDisplayData[i].Type;
                        }

                        DeviceDataContract.CoreData.UIRendering.Parameters = uiParameters;
                    }
                    else if (uidata.GetType() == typeof(UIParameter[]))
                    {
                        DeviceDataContract.CoreData.UIRendering.Parameters = (UIParameter[])uidata;
                    }
                }
            }
            catch (Exception e)
            {
                // A parsing or cast failure is logged and swallowed. The notification below still
                // goes out with whatever the contract held at that point.
                LogOut.Error(0, String.Format(DeviceText.DeviceUiParsingFailMessage, e.Message));
            }
            ResultItem = LogOut.Notify(15, messageID, new CDXDataContract(DeviceDataContract), typeof(CDXDataContract), ResultItem.PercentComplete);
        }

        /// <summary>
        /// Only DeviceTags.Enabled is acted on; any other property name is ignored without a log
        /// entry. The controller receives this device's identity before the state change so it acts
        /// on the right device.
        /// </summary>
        public void SetDeviceProperty(string propertyName, Object newPropertyValue)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);

            if (propertyName == DeviceTags.Enabled)
            {
                CurrentController.DeviceID = DeviceID;
                CurrentController.DeviceInstanceID = DeviceInstanceID;
                CurrentController.ClassGUID = ClassGUID;

                bool newState = true;
                // A non-bool value goes through Convert.ToBoolean. "true" and "false" text in any
                // case and nonzero numbers are accepted, other text throws, and a null value
                // throws at GetType.
                if (newPropertyValue.GetType() != typeof(bool))
                {
                    newState = Convert.ToBoolean(newPropertyValue);
                }
                else
                {
                    newState = (bool)newPropertyValue;
                }

                LogOut.Dbg2(0, String.Format(DeviceText.DeviceSetDeviceEnablePropertyMessage, propertyName, newState));
                CurrentController.SetEnabledState(newState);
            }
        }

        /// <summary>
        /// Two routes. The Fusion route asks the service for the property list and rebuilds the
        /// collection from a non-empty reply, sending nothing out. The local route refreshes from
        /// WMI when forced or when no Status has been read yet, then always sends ResultItem out
        /// through SendResultOut.
        /// </summary>
        public void GetDeviceProperties(bool forceDataCollection = false, bool isFusion = false)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            if (isFusion)
            {
                string jsonInputData = Constants.BlankSpace;
                string result = Constants.BlankSpace;
                try
                {
                    result = Constants.BlankSpace;
                    CDXDataContract cdxDC = new CDXDataContract();
                    cdxDC.CoreData = new CoreData();
                    cdxDC.CoreData.DeviceInfo = new DeviceInfo();
                    cdxDC.CoreData.TaskName = FusionTags.GetDeviceProperties;
                    cdxDC.CoreData.DeviceInfo.DeviceID = DeviceID;
                    cdxDC.CoreData.DeviceInfo.DeviceInstanceID = DeviceInstanceID;
                    cdxDC.CoreData.DeviceInfo.DUID = DUID;
                    cdxDC.CoreData.DeviceInfo.Name = Name;

                    jsonInputData = JsonConvert.SerializeObject(cdxDC);
                    // The async controller call runs on the thread pool and this thread blocks
                    // until it completes. The reply text is stored in result by the lambda.
                    Task.Run(async () => result = await CurrentController.CDXConnectionThroughController(jsonInputData)).GetAwaiter().GetResult();
                    
                    CDXDataContract outcomeDC = new CDXDataContract();
                    outcomeDC.Deserialize(result);

                    if (outcomeDC.CoreData.DeviceInfo != null && outcomeDC.CoreData.DeviceInfo.DevProperties != null && outcomeDC.CoreData.DeviceInfo.DevProperties.Properties != null && outcomeDC.CoreData.DeviceInfo.DevProperties.Properties.Count > 0)
                    {
                        // Local properties are dropped only once the service has returned a
                        // non-empty property list. An empty or failed reply leaves the existing
                        // data in place. Clear also resets every cached index.
                        Clear();
                        foreach (DevProp prop in outcomeDC.CoreData.DeviceInfo.DevProperties.Properties)
                        {
                            // Array values are flattened into one text value joined with
                            // Punctuation.FormatNewPara: elements "a", "b" and "c" become a,
                            // separator, b, separator, c. The item is still flagged as an array
                            // through prop.IsArray.
                            if (prop.IsArray)
                            {
                                string tempValue = Constants.BlankSpace;
                                bool first = true;
                                foreach (string elem in prop.ValueArray)
                                {
                                    if (!first)
                                    {
                                        tempValue += Punctuation.FormatNewPara;
                                    }
                                    tempValue += elem;
                                    first = false;
                                }

                                DeviceProperties.Add(new PropertyItem(prop.Name, tempValue, prop.Type, prop.IsArray));
                            }
                            else
                            {
                                // A non-array property takes only the first element of its
                                // ValueArray, or an empty value when the list is empty.
                                DeviceProperties.Add(new PropertyItem(prop.Name, prop.ValueArray.Count > 0 ? prop.ValueArray[0] : string.Empty, prop.Type, prop.IsArray));
                            }
                        }
                        // The type comes from the reply rather than from SetInitialType. It is
                        // written by name into the rebuilt collection.
                        Type = outcomeDC.CoreData.DeviceInfo.Type;
                    }
                    else
                    {
                        LogOut.Dbg3(0, TestText.GenericXMessage);
                    }
                }
                catch (Exception e)
                {
                    LogOut.Dbg3(0, TestText.GenericXMessage + e.Message);
                }
            }
            else
            {
                // The refresh is skipped once any Status entry exists; forceDataCollection
                // overrides that. After a refresh, HealthStatus builds the ResultItem that is sent
                // below.
                if (forceDataCollection || (Status == string.Empty && status_index == Constants.Invalid))
                {
                    UpdateDataFromCIMTable();
                    HealthStatus();
                }
                // Whatever ResultItem holds is sent, including a result left by an earlier call
                // when no refresh ran.
                SendResultOut(ResultItem);
            }
        }

        /// <summary>
        /// The non-Fusion route always returns an empty list. The Fusion route asks the service for
        /// the diagnostic task list and returns the first key of each entry in the first
        /// DiagnosticData group.
        /// </summary>
        public List<string> GetDeviceTaskList(bool isFusion = false)
        {
            if (isFusion)
            {
                string jsonInputData = Constants.BlankSpace;
                string result = Constants.BlankSpace;
                List<string> outList = new();
                try
                {
                    CDXDataContract cdxDC = new CDXDataContract();
                    cdxDC.CoreData = new CoreData();
                    cdxDC.CoreData.DeviceInfo = new DeviceInfo();
                    cdxDC.CoreData.TaskName = FusionTags.GetDiagnosticTaskList;
                    cdxDC.CoreData.DeviceInfo.DeviceID = DeviceID;
                    cdxDC.CoreData.DeviceInfo.DeviceInstanceID = DeviceInstanceID;
                    cdxDC.CoreData.DeviceInfo.DUID = DUID;
                    cdxDC.CoreData.DeviceInfo.Name = Name;

                    jsonInputData = JsonConvert.SerializeObject(cdxDC);
                    Task.Run(async () => result = await CurrentController.CDXConnectionThroughController(jsonInputData)).GetAwaiter().GetResult();

                    CDXDataContract outcomeDC = new CDXDataContract();
                    outcomeDC.Deserialize(result);

                    // Only the first group is read. For example, a group of three dictionaries
                    // whose first keys are "A", "B" and "C" yields those three names in that
                    // order.
                    if (outcomeDC.CoreData.DiagnosticInfo != null)
                    {
                        int i = 0;
                        // The log line below also reads the first dictionary of the group, so an
                        // empty DiagnosticData list or an empty group throws here. The catch then
                        // returns an empty list.
                        int DiagCount = outcomeDC.CoreData.DiagnosticInfo.DiagnosticData[0].Count;
                        var DiagData = outcomeDC.CoreData.DiagnosticInfo.DiagnosticData[0];
                        LogOut.Dbg2(0, DeviceText.FusionCheckDiagListXCountMessage + DiagCount.ToString() + DeviceText.FusionCheckDiagListYCountMessage + DiagData.Count.ToString() + DeviceText.FusionCheckDiagListZCountMessage + DiagData[0].Count.ToString());
                        for (i = 0; i < DiagCount; i++)
                        {
                            // The name taken is whichever key that dictionary's Keys enumeration
                            // yields first.
                            var keyTemp = new List<string>(DiagData[i].Keys);
                            outList.Add(keyTemp[0]);
                        }
                    }     
                }
                catch
                {
                    // Any failure, from the request, deserialization or indexing, discards partial
                    // results and returns an empty list.
                    return new List<string>();
                }
                
                return outList;
            }
            else
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Refreshes status-related values from the WMI row whose PNPDeviceID matches this item's
        /// stored PNPDeviceID, ignoring case. It stops at the first match. With no match, or no
        /// stored PNPDeviceID, nothing changes.
        /// </summary>
        protected void UpdateDataFromCIMTable()
        {
            CIMProvider cimTables = new CIMProvider();
            int counter = Quantity.Zero;
            bool complete = false;
            string pnpDeviceID = (string)GetProperty(DeviceTags.PNPDeviceID);
            IList<ManagementObject> updateTable = cimTables.GetManagementObjectDataFromTable(CIMData.CIMTables[CIMTags.PnPEntityKey], CIMTags.Win32_PnPEntity);
            // The whole Win32_PnPEntity table is fetched on every refresh.
            while (!complete && counter < updateTable.Count)
            {
                if (pnpDeviceID.ToLower() == ((string)updateTable[counter].GetPropertyValue(DeviceTags.PNPDeviceID)).ToLower())
                {
                    complete = true;
                    ItemProperties holdingIP = new ItemProperties(updateTable[counter]);
                    // Compatible and hardware IDs and Status are replaced outright. The error and
                    // problem codes are written by name into the existing collection.
                    CompatibleIDs = holdingIP.GetItemByName(DeviceTags.CompatibleID).ValueArray;
                    DeviceProperties.SetPropertyValueByName(DeviceTags.ConfigManagerErrorCode, holdingIP.GetItemByName(DeviceTags.ConfigManagerErrorCode));
                    HardwareIDs = holdingIP.GetItemByName(DeviceTags.HardwareID).ValueArray;
                    DeviceProperties.SetPropertyValueByName(DeviceTags.ProblemCode, holdingIP.GetItemByName(DeviceTags.ProblemCode));
                    Status = holdingIP.GetItemByName(DeviceTags.Status).Value;
                    string tableErrorDescription = holdingIP.GetItemByName(DeviceTags.ErrorDescription).Value;
                    // ErrorDescription changes only when the row carries a real value, so an empty
                    // or NotFound value leaves the earlier description in place.
                    if (tableErrorDescription != InformationalMessage.NotFound && tableErrorDescription != string.Empty)
                    {
                        ErrorDescription = tableErrorDescription;
                    }
                }
                counter++;
            }
        }

        /// <summary>
        /// Sends this device outward as a Result event. The payload shape follows
        /// ResultItem.DataType: a CDXDataContract result is answered with a CDX model, and anything
        /// else with a DeviceDataModel. The event is raised on logEventSndr directly, not through
        /// OnResult, so EventRecipient is not stamped.
        /// </summary>
        public void SendResultOut(LogItem outGoingResult)
        {
            // The argument's value is replaced here, so the outgoing result always starts from
            // ResultItem.
            outGoingResult = ResultItem;
            if (ResultItem.DataType != typeof(CDXDataContract))
            {
                DeviceDataModel dataModel = ConvertToJsonModel();
                // PortID is read by tag from the collection, matching what the PortID property
                // returns.
                dataModel.PortID = DeviceProperties.GetValueByName(DeviceTags.PortId);
                outGoingResult = LogOut.Normal(3, String.Format(DeviceText.DeviceReturnMessage, dataModel.Name, dataModel.PortID, dataModel.DeviceInstanceID, dataModel.DeviceType), outGoingResult.PercentComplete);
                outGoingResult.Data = dataModel;
                outGoingResult.DataType = typeof(DeviceDataModel);
            }
            else
            {
                DevProp dataModelPort;
                CDXDataContract dataModel = ConvertToCDXModel();
                // ConvertToCDXModel has already added a PortId entry whenever PortID is non-blank.
                // In that case its first value is rewritten here; otherwise a new entry is
                // appended, holding the value even when that is empty.
                int indx = dataModel.CoreData.DeviceInfo.DevProperties.Properties.FindIndex(delegate (DevProp prop) { return prop.Name == DeviceTags.PortId; });
                if (indx >= Quantity.Zero)
                {
                    dataModelPort = dataModel.CoreData.DeviceInfo.DevProperties.Properties[indx];
                    dataModel.CoreData.DeviceInfo.DevProperties.Properties[indx].ValueArray[0] = DeviceProperties.GetValueByName(DeviceTags.PortId);
                }
                else
                {
                    dataModelPort = new DevProp();
                    dataModelPort.Name = DeviceTags.PortId;
                    dataModelPort.IsArray = false;
                    dataModelPort.ValueArray = new List<string>();
                    dataModelPort.ValueArray.Add(DeviceProperties.GetValueByName(DeviceTags.PortId));
                    dataModel.CoreData.DeviceInfo.DevProperties.Properties.Add(dataModelPort);
                }
                outGoingResult = LogOut.Normal(3, String.Format(DeviceText.DeviceReturnMessage, dataModel.CoreData.DeviceInfo.Name, dataModelPort.ValueArray[0], dataModel.CoreData.DeviceInfo.DeviceInstanceID, dataModel.CoreData.DeviceInfo.Type), outGoingResult.PercentComplete);
                outGoingResult.Data = new CDXDataContract(dataModel);
                outGoingResult.DataType = typeof(CDXDataContract);
            }

            // The log call above produced the LogItem, and its Data and DataType are replaced
            // before the event is raised.
            logEventSndr.OnResult(new LoggerEventArgs(outGoingResult));
        }

        /// <summary>
        /// Scans a device list for the first entry typed USBProp whose DeviceID contains any of the
        /// given texts, ignoring case, and returns its position, or Constants.Invalid when none
        /// does. For example, a list of a hub and a USBProp device with DeviceID "ABC_X", searched
        /// for "x", returns 1.
        /// </summary>
        public int GetUSBControllerIndexLocatedInThisDevice(IDeviceList inComing, string[] subDeviceList)
        {
            LogOut.Dbg3(0, Constants.BlankSpace);
            int index = 0;
            bool found = false;
            while (!found && index < inComing.Count)
            {
                if ((inComing[index] as IDeviceItem)?.Type == DeviceTypes.USBProp)
                {
                    foreach (string subDevice in subDeviceList)
                    {
                        // Once found is set, the remaining texts are still checked, but the index
                        // is no longer advanced. An empty subDeviceList never matches.
                        if (inComing[index].DeviceID.ToLower().Contains(subDevice.ToLower()))
                        {
                            found = true;
                        }
                    }
                }
                // The index moves on only while nothing has matched, so on exit it points at the
                // matching entry.
                if (!found)
                {
                    index++;
                }
            }
            if (!found)
            {
                index = Constants.Invalid;
            }

            return index;
        }
    }
}
