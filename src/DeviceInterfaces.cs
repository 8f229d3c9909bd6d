using IXVEVO.Vision.HW.Cntrl;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Models.CDX;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace IXVEVO.Vision.HW.Devices
{
  /// <summary>
  /// The values are signed so that the sign alone says which way the device moved: -1 for removed,
  /// 0 for unchanged, 1 for added. Code that compares or stores the numbers depends on these exact
  /// values, so keep them as they are.
  /// </summary>
  public enum ConnectionStatus
  {
    REMOVED = -1,
    NO_CHANGE = 0,
    ADDED = 1,
  }

  /*
   * Name             : IListDevice
   * Description      : Interface to embedded device info class properties to be used in DeviceList class's List<IListDevice> list.
   *                    DeviceList class's List<IListDevice> only stores prioritized information on the device and
   *                    any information on how the device (s) are added / removed.

 [DeviceList]
          |__(List<IListDevice>)   //unique priority driven data fill
            |__[one of IListDevice list entries] (etc.)
 */
  public interface IListDevice
  {
    /// <summary>
    /// The key that IDeviceList uses for its DeviceID searches. IDeviceItem declares a property
    /// with the same name and type again.
    /// </summary>
    string DeviceID { get; set; }
    /// <summary>
    /// The key for GetByDeviceInstanceID and FindIndexByDeviceInstanceID.
    /// </summary>
    string DeviceInstanceID { get; set; }
    /// <summary>
    /// Records how an entry came to be in or out of the list, using the ConnectionStatus values
    /// above.
    /// </summary>
    ConnectionStatus ConnectionStatus { get; set; }
  }

  /*
   * Name             : IDeviceItem
   * Description      : Interface to embedded device info class properties. Device item properties, used in List<DeviceItem>.
   * 
       [DeviceItem]
          /|
           |__(DeviceID)               // unique Device ID (PID-VID-REVID ...)
           |__(DeviceInstanceID)       // PCIM Device Instance ID including 'full path'
           |__(DeviceName)             // a system defined, user presentable device name
           |__(Path)		                // a textual reference to the current device [PCIM]
           |__(DevInst)		            // a reference again to the current device  via.CM Api #1		    
           |__(DevHandle)	              // a reference to the current device please via.SetupAPIs
           |__(PNPDeviceID)	            // the [PCIM] PNPDeviceID
           |__(PNPClass)	              // See [PNPClass]
           |__(PortID)	                // index value indicating the port ID. Comes in handy during data collection
           |__(ConnectionPort)       	// index value indicating the port ID to be used to connect Devices
                                      
 */
  public interface IDeviceItem : IListDevice
  {
    // SET/GET from IListDevice
    // -- List Device Basic
    //      NOTE - PLEASE REVIEW #6 PROPERTY AS WELL. Common device related
    // [1] Unified Device Name
    // [2] Unique Device ID
    //     2.1 FullDeviceID - see #6 properties used in GetFullDeviceID()
    // [3] Unique DeviceInstance ID with PCIM full path information
    // [4] A reference to this object in memory
    //     4.1 DevInst    - [CM API]
    //     4.2 DevHandle  - [CM API]
    // [5] Device ParentPath
    // [6] FullDeviceID property used in IListDevice GetFullDeviceID() (see 1)
    //     6.1 PCIM Device Inst ID
    //     6.2 DeviceID
    //     6.3 PNPDeviceID
    //     6.4 PNPClass
    //     6.5 USB StartPort #
    //     6.6 DUID

    // [8] connection port identifier
    //     8.1 PortID
    //     8.2 ConnectionPort
    //     8.3 ConnectionStatus [non list item, optional.]
    //         '* Sometimes the the port ID is in a different location, so this should be made a fixed index value

    // SETUP deice item 
    void SetInitialType(string codeName = "");

    void HealthStatus();

    // List Device Basic information. See List<IListDevice>
    // NOTE - GetFullDeviceID use Properties listed in #3
    //        List of properties collected by SetupAPIs, and setting values are stored in Properties with a key
    //        so that it is acceptable that it might hold reundant information.
    string Name { get; set; }
    string ClassName { get; set; }
    /// <summary>
    /// This redeclares IListDevice.DeviceID and hides it. One public property in an implementing
    /// class satisfies both. If a class implements them explicitly, the two can hold different
    /// values, and the list searches read the IListDevice one.
    /// </summary>
    string DeviceID { get; set; }
    /// <summary>
    /// This redeclares IListDevice.DeviceInstanceID in the same way as DeviceID, with the same rule
    /// about explicit implementations.
    /// </summary>
    string DeviceInstanceID { get; set; }
    string DeviceName { get; set; }
    string DUID { get; set; }
    string DockDUID { get; set; }

    // 2022-05-31 Added ImageURL to display product image
    string ImageURL { get; set; }

    /// <summary>
    /// Builds the value that DUID exposes. GetByDUID and FindIndexByDUID search on that value.
    /// </summary>
    void MakeDUID();
    /// <summary>
    /// A handle for CM API calls, kept alongside DevHandle and Path, which reach the same device by
    /// other routes.
    /// </summary>
    uint DevInst { get; set; }
    IntPtr DevHandle { get; set; }

    string Path { get; set; }
    string PNPDeviceID { get; set; }
    string PNPClass { get; set; }
    string Type { get; set; }

    // 20211021 - Public properties for USB path and port information
    string UsbPath { get; set; }
    string PortID { get; set; }
    string ConnectionPort { get; set; }


    //      Non list items to work with List<DeviceItem>
    string Status { get; set; }
    string ErrorDescription { get; set; }
    string[] ParentIDList { get; set; }
    string[] ChildIDList { get; set; }
    string ParentHubIndex { get; set; }
    string SubItemOf { get; set; }
    string ClassGUID { get; set; }
    string Model { get; set; }
    string Manufacturer { get; set; }
    string[] CompatibleIDs { get; set; }
    string CreationClassName { get; set; }
    string Description { get; set; }
    string LocationInfo { get; set; }
    string Service { get; set; }
    string SystemCreationClassName { get; set; }
    string[] HardwareIDs { get; set; }
    string Caption { get; set; }

    // Registry Value retrieval
    Object GetClassRegistryValue(string subKeyName);
    /// <summary>
    /// Reads a value under the registry key found from DeviceInstanceID. This only works after
    /// DeviceInstanceID has been filled.
    /// </summary>
    Object GetDeviceInstanceIDPathRegistryValue(string subKeyName);
    PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistry(string subKeyName);

    void ParseAndFillFromDictionaryData(IDictionary<string, string> inComingDictionary);
    /// <summary>
    /// There are two overloads, so a device can be filled either from a live System.Management
    /// object or from an ItemProperties set that was already collected.
    /// </summary>
    void ParseAndFillFromCIMData(ManagementObject inComingManagementObj);
    void ParseAndFillFromCIMData(ItemProperties inComingManagementObj);


    /// <summary>
    /// Returns the item's data as string pairs, the same shape that ParseAndFillFromDictionaryData
    /// takes as input.
    /// </summary>
    IDictionary<string, string> ReturnDataAsDictionary();

    // (2021JAN08) RunAction returns result object packed in LogItem
    // Can be any method e.g. Reboot() or WhoAreYou() etc.
    LogItem RunAction(string commandName, object inComingData);
    /// <summary>
    /// Holds the LogItem that RunAction returns, so the last result can be read again later.
    /// </summary>
    LogItem ResultItem { get; set; }

    System.Reflection.MethodInfo[] GetMethods();
    /// <summary>
    /// Lets callers check a name before passing it to GetProperty or SetProperty.
    /// </summary>
    bool PropertyExists(string propertyName);

    // Get property from Device Item type.
    object GetProperty(string propName);

    // Set property of the Device Item. Need conversion to convert property from string typed value.
    // Once converted it will try to set
    void SetProperty(string propName, string inComingValueAsString, string cSharpType);

    // Set property of properties that are list
    // Once converted it will try to set
    void SetPropertyArray(string propName, string[] inComingValueAsString);


    DeviceDataModel ConvertToJsonModel();
    CDXDataContract ConvertToCDXModel();
    void SendNotification(string messageID, string notifyType = "Notify", string message = "", object data = null);
    /// <summary>
    /// Takes a typed value directly. SetProperty, by contrast, converts a string using the C# type
    /// name it is given.
    /// </summary>
    void SetDeviceProperty(string propertyName, object newPropertyValue);
    void GetDeviceProperties(bool forceDataCollection = false, bool isFusion = false);
    List<string> GetDeviceTaskList(bool isFusion = false);
    bool ResetAndFillAllDeviceProperties();
    bool CollectDataFromRegistryOnly();
    void SendResultOut(LogItem outGoingResult);
    int GetUSBControllerIndexLocatedInThisDevice(IDeviceList inComing, string[] subDeviceList);

    // 2024/02/02 - Refactor interface
    bool SetAllDataToLocal { get; set; }  

    // 2024/03/14 - Introduced a special case data collector with
    //              Fusion Service's help
    string GetDeviceInstanceIDPathRegistryValueWFusion(string subKeyName);
    /// <summary>
    /// The Fusion variant. It returns a PropertyItem rather than the string that
    /// GetDeviceInstanceIDPathRegistryValueWFusion returns.
    /// </summary>
    PropertyItem GetDeviceInstanceIDPathPropertyItemFromRegistryWFusion(string subKeyName);

    // 2024/04/17 Added Event handler related properties
    string EventRecipient { get; set; }
    /// <summary>
    /// Used together with EventRecipient when SendNotification raises events.
    /// </summary>
    LoggerEventSvc LogEventSender { get; set; }

    // 2024/05/02 Component driver requires a *.hws file.
    //            Component driver requires this data model to generate a file.
    // 2025/01/15 For CDX use
    CDXDataContract DeviceDataContract { get; set; }
    ItemProperties DeviceProperties { get; set; }
    IControllerProvider CurrentController { get; set; }

    void DataOverwrite(IDeviceItem inComing);
    /// <summary>
    /// Copies values from another item but leaves the connection fields of this item as they are.
    /// </summary>
    void OverwriteExcludingConnections(IDeviceItem inComing);
    void OverwriteExcludingConnectionsFromIP(ItemProperties inComing);
    /// <summary>
    /// Returns a bool, so the caller can tell whether the copy took place.
    /// </summary>
    bool Copy(IDeviceItem inComing);
    void Clear();

  }

  /*
   * Name             : IDeviceList
   * Description      : Interface to hold DeviceItem object in a List
   * 
       [DeviceList]
          |__(List<DeviceItem>)   // as defined in IDeviceList.cs
 */
  public interface IDeviceList : System.Collections.IEnumerable
  {
    // SET/GET
    bool Copy(IDeviceList inComing);

    /// <summary>
    /// All the list operations below work on this collection. Setting it replaces the whole list.
    /// </summary>
    IList<IListDevice> List { get; set; }
    /// <summary>
    /// An integer position into List. Search results from the FindIndex methods can be used here.
    /// </summary>
    IListDevice this[int index] { get; set; }
    int Count
    {
      get;
    }

    // DeviceList' general function 
    void Clear();
    /// <summary>
    /// The signature does not stop the same device from being added twice. The search methods that
    /// return only the first match allow for that case.
    /// </summary>
    void Add(IListDevice inComing);
    /// <summary>
    /// Compares entries as given, not by any ID. Use the Find methods to look up an entry by its
    /// keys.
    /// </summary>
    int IndexOf(IListDevice inComing);
    void Insert(int index, IListDevice inComing);
    bool Remove(IListDevice inComing);
    void RemoveAt(int index);
    bool Contains(IListDevice inComing);

    // Search functions
    int FindFirstIndexByFullDeviceID(string fullDeviceID);

    IListDevice GetByDeviceInstanceID(string deviceInstanceID);
    int FindIndexByDeviceInstanceID(string deviceInstanceID);

    /// <summary>
    /// Each DUID lookup has a pair of methods: one returns the entry and one returns its position.
    /// </summary>
    IListDevice GetByDUID(string duid);
    int FindIndexByDUID(string duid);

    IListDevice GetFirstByDeviceID(string deviceID);
    int FindFirstIndexByDeviceID(string deviceID);

    /// <summary>
    /// Only an entry whose DeviceID and DeviceInstanceID both match is found.
    /// </summary>
    IListDevice GetFirstByDeviceIDAndDeviceInstanceID(string deviceID, string deviceInstanceID);
    int FindFirstIndexByDeviceIDAndDeviceInstanceID(string deviceID, string deviceInstanceID);

  }
}
