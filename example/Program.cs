// Does a host's part and no more: puts two devices into the WMI and registry stand-ins, fills
// DeviceItems from the WMI table through the library, lists and classifies them, finds one by its
// DUID and runs GETDICTIONARY and NOTIFY on it with a listener on its LogEventSender.
using System;
using System.Collections.Generic;
using System.Management;
using IXVEVO.Vision.HW.Devices;
using IXVEVO.Vision.HW.PCim;
using IXVEVO.Vision.Models.CDX;
using IXVEVO.Vision.Models.DNA;
using IXVEVO.Vision.Utils.Logging;
using Stubs.Win32;

// The same full instance path is given to PutDevice as the WMI DeviceID and PNPDeviceID, and later
// to GetByDUID to pick this device out of the list.
const string Receiver = @"USB\VID_046D&PID_C52B\5&2A6D8E2F&0&3";
// Arguments run ID, PNP class, class GUID, service, name; the service text usbaudio is the same
// lower-case text as DeviceTypeText.AudioService1.
PutDevice(Receiver, "Media", "{4d36e96c-e325-11ce-bfc1-08002be10318}", "usbaudio", "USB Audio Device");
PutDevice(@"DISPLAY\DEL41A8\5&1F3C8A9&0&UID4352", "Monitor", "{4d36e96e-e325-11ce-bfc1-08002be10318}", "monitor", "Generic PnP Monitor");

DeviceList devices = new DeviceList();
// CIMTables maps the PnPEntity key to SELECT * FROM Win32_PnPEntity, and the provider keeps only
// results whose path class is Win32_PnPEntity.
foreach (ManagementObject entry in new CIMProvider().GetManagementObjectDataFromTable(CIMData.CIMTables[CIMTags.PnPEntityKey], CIMTags.Win32_PnPEntity))
{
    DeviceItem device = new DeviceItem();
    device.ParseAndFillFromCIMData(entry);
    device.SetInitialType();
    devices.Add(device);
    Console.WriteLine($"{device.DUID}: {device.Name} ({device.Type})");
}

IDeviceItem found = (IDeviceItem)devices.GetByDUID(Receiver);
found.EventRecipient = "Example";
// The handler casts the notification's data to CDXDataContract and reads UIRendering, so any other
// data type makes the cast throw inside the event.
found.LogEventSender.Notify += (sender, e) =>
{
    UIRender ui = ((CDXDataContract)e.ResultItem.Data).CoreData.UIRendering;
    Console.WriteLine($"Notify event for {ui.Recipient}: {ui.MessageID} / {ui.Message}");
};

LogItem result = found.RunAction("GETDICTIONARY", null);
Console.WriteLine($"GETDICTIONARY: {result.LogMessage}");
// The cast assumes GETDICTIONARY returns an ActionReturn whose data is a string dictionary; other
// data throws InvalidCastException.
foreach (KeyValuePair<string, string> pair in (IDictionary<string, string>)((ActionReturn)result.Data).data)
{
    Console.WriteLine($"  {pair.Key} = {pair.Value}");
}

result = found.RunAction("NOTIFY", "Speaker|Notify|Volume test ready");
Console.WriteLine($"NOTIFY: {result.LogMessage}");

static void PutDevice(string pnpDeviceID, string pnpClass, string classGuid, string service, string name)
{
    // WMI object paths escape backslashes inside the quoted key, so USB\VID_046D becomes
    // USB\\VID_046D in the path text.
    ManagementObject entry = new ManagementObject("Win32_PnPEntity.DeviceID=\"" + pnpDeviceID.Replace(@"\", @"\\") + "\"");
    entry["Caption"] = name;
    entry["ClassGuid"] = classGuid;
    // A uint, so an ItemProperties built from this object takes the type name UInt32 from the
    // value, which ReturnAsType parses back to a number.
    entry["ConfigManagerErrorCode"] = 0u;
    entry["Description"] = name;
    entry["DeviceID"] = pnpDeviceID;
    // Drops the last segment, e.g. DISPLAY\DEL41A8\5&1F3C8A9&0&UID4352 gives DISPLAY\DEL41A8; an
    // ID without a backslash would make Substring throw.
    entry["HardwareID"] = new[] { pnpDeviceID.Substring(0, pnpDeviceID.LastIndexOf('\\')) };
    entry["Name"] = name;
    entry["PNPClass"] = pnpClass;
    entry["PNPDeviceID"] = pnpDeviceID;
    entry["Service"] = service;
    entry["Status"] = "OK";
    entry.Put();
    // Uses the same Enum key prefix as ControllerProvider, so
    // GetDeviceInstanceIDPathRegistryValue(pnpDeviceID, "DeviceDesc") reads this name back.
    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\" + pnpDeviceID, "DeviceDesc", name);
}
