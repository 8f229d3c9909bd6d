using IXVEVO.Vision.HW.SetupDI;
using IXVEVO.Vision.Models.DNA;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.Vision.HW.Devices;

/// <summary>
/// Lists of devices
/// </summary>
public class DeviceList : IDeviceList, IEnumerable
{
    private IList<IListDevice> deviceArray;

    ///<summary>Initializes a new instance of the DeviceList object</summary>
    public DeviceList()
    {
        // This constructor starts from an empty list, so Count is zero until devices are added.
        // The other two start from a copy of the list they are given.
        this.PrivateInit();
    }

    ///<summary>Initializes a new instance of the DeviceList object</summary>
    public DeviceList(IDeviceList inComing)
    {
        this.PrivateInit();
        this.Copy(inComing);
    }

    ///<summary>Initializes a new instance of the DeviceList object</summary>
    public DeviceList(DeviceList inComing)
    {
        this.PrivateInit();
        this.Copy(inComing);
    }

    /// <summary>
    /// Initialize the DeviceList instance
    /// </summary>
    private void PrivateInit()
    {
        // Any earlier contents are dropped, because a new list replaces the field rather than
        // being cleared.
        this.deviceArray = new List<IListDevice>();
        return;
    }

    //! CLASS STUFF

    /// <summary>
    /// Copy to this object from a DeviceList instance
    /// </summary>
    /// <param name="inComing">DeviceList object to copy from</param>
    /// <returns>true or false if copy happened correctly</returns>
    public bool Copy(IDeviceList inComing)
    {
        bool ret_val = false;
        // The entries are taken in order into a list of this object's own, so a later Add or
        // Remove on either list leaves the other as it was. The devices themselves are shared.
        if (inComing != null)
        {
            this.deviceArray = new List<IListDevice>(inComing.List);
            ret_val = true;
        }
        return ret_val;
    }

    //! ILIST STUFF
    /// <summary>
    /// Property representing an array of Device objects or collection of them
    /// </summary>
    public IList<IListDevice> List
    {
        // The caller receives the live list, not a copy, so changes made through it show up in
        // this collection.
        get
        {
            return this.deviceArray;
        }
        // The supplied list is stored as is and is not copied. Later changes by the caller
        // therefore change this collection, and a null value makes every other member throw.
        set
        {
            this.deviceArray = value;
        }
    }

    ///<summary>Get/Set at a specific index</summary>
    public IListDevice this[int index]
    {
        get
        {
            // An index below zero or at or beyond Count throws from the underlying list, not here.
            return deviceArray[index];
        }
        set
        {
            deviceArray[index] = value;
        }
    }

    ///<summary>Get count of the collection</summary>
    public Int32 Count { get { return deviceArray.Count; } }

    /// <summary>
    /// Clear the list
    /// </summary>
    public void Clear()
    {
        deviceArray.Clear();
    }

    /// <summary>Get an IEnumerator (interable object) of the collection</summary>
    public IEnumerator GetEnumerator()
    {
        // The enumerator reads the live list, so adding or removing devices during a foreach makes
        // the list throw on the next step.
        foreach (IListDevice device in deviceArray)
        {
            yield return device;
        }
    }
    /// <summary>
    /// Add Device object to the collection
    /// </summary>
    /// <param name="inComing">Device object</param>
    public void Add(IListDevice inComing)
    {
        deviceArray.Add(inComing);
    }
    /// <summary>
    /// Get the index of an Device object
    /// </summary>
    /// <param name="inComing">Device object to look for</param>
    /// <returns>-1 is not in the list.  If equal to a returns the index value</returns>
    public int IndexOf(IListDevice inComing)
    {
        // Matching uses the devices' own equality, so IndexOf, Remove and Contains find an entry
        // only if Equals holds. These lookups are not case-insensitive the way the ID lookups
        // below are.
        return deviceArray.IndexOf(inComing);
    }
    /// <summary>
    /// Insert an Device object at an index
    /// </summary>
    /// <param name="index">Where to insert</param>
    /// <param name="inComing">Device object to insert</param>
    public void Insert(Int32 index, IListDevice inComing)
    {
        deviceArray.Insert(index, inComing);
    }
    /// <summary>
    /// Remove an Device object from the array
    /// </summary>
    /// <param name="inComing">Device object to remove</param>
    /// <returns>false is not in the list. true if removed</returns>
    public bool Remove(IListDevice inComing)
    {
        return deviceArray.Remove(inComing);
    }
    /// <summary>
    /// Remove Device object at an index
    /// </summary>
    /// <param name="index">The index to remove Device object from</param>
    public void RemoveAt(Int32 index)
    {
        deviceArray.RemoveAt(index);
    }
    /// <summary>
    /// Does Device object exist in the collection
    /// </summary>
    /// <param name="inComing">Device object to look for</param>
    /// <returns>true if contained in the list, false if not</returns>
    public bool Contains(IListDevice inComing)
    {
        return deviceArray.Contains(inComing);
    }

    /// <summary>
    /// Get a device by InstanceID
    /// </summary>
    /// <param name="deviceInstanceID">The device's instance id (typically from PCI tree structure) to look for the matching instance id in the device list</param>
    /// <returns>The device matching the instance ID requested, or null if not found</returns>
    /// <remarks>It is assumed the instance ID is unique among devices of a given type, or is the intention to return the instance of the first found.</remarks>
    public IListDevice? GetByDeviceInstanceID(string deviceInstanceID)
    {
        IListDevice? ret_val = null;

        // A -1 from the search is turned into null here, so callers get either a device or null
        // and never an index.
        int index = this.FindIndexByDeviceInstanceID(deviceInstanceID);
        if (index != Constants.Invalid)
        {
            ret_val = this.deviceArray[index];
        }
        return ret_val;
    }

    /// <summary>
    /// Find the device index by InstanceID
    /// </summary>
    /// <param name="deviceInstanceID">The device's instance id (typically from PCI tree structure) to look for the matching instance id in the device list</param>
    /// <returns>The index of the device in the list matching the instance ID requested, or -1 if not found</returns>
    /// <remarks>It is assumed the instance ID is unique among devices of a given type, or is the intention to return the instance of the first found.</remarks>
    public int FindIndexByDeviceInstanceID(string deviceInstanceID)
    {
        int ret_val = 0;
        bool found = false;

        // A null or empty ID skips the scan, so found stays false and the result is -1 rather than
        // an exception.
        if (!string.IsNullOrEmpty(deviceInstanceID))
        {
            // Both sides are lower-cased, so "PCI\\VEN_1" and "pci\\ven_1" match. The scan stops
            // at the first hit, so with duplicates the lowest index wins.
            string lowerCasedDeviceInstanceID = deviceInstanceID.ToLower();
            while (!found && (ret_val < this.deviceArray.Count))
            {
                // A device whose DeviceInstanceID is null throws here, because ToLower is called
                // on it.
                if (lowerCasedDeviceInstanceID == this.deviceArray[ret_val].DeviceInstanceID.ToLower())
                {
                    found = true;
                }
                else
                {
                    ret_val++;
                }
            }
        }

        // ret_val is reused as the loop cursor and equals Count when nothing matches, so it has to
        // be reset to -1.
        if (!found)
        {
            ret_val = Constants.Invalid;
        }

        return ret_val;
    }

    /// <summary>
    /// Get a device from the list by its DUID
    /// </summary>
    /// <param name="duid">The device's DUID</param>
    /// <returns>The device from the list matching the provided DUID</returns>
    public IListDevice? GetByDUID(string duid)
    {
        IListDevice? ret_val = null;

        int index = this.FindIndexByDUID(duid);
        if (index != Constants.Invalid)
        {
            ret_val = this.deviceArray[index];
        }

        return ret_val;
    }

    /// <summary>
    /// Find the index of a device from the list by its DUID
    /// </summary>
    /// <param name="duid">The device's DUID</param>
    /// <returns>The index of the device from the list matching the provided DUID, or -1 if not found</returns>
    public int FindIndexByDUID(string duid)
    {
        int ret_val = 0;
        bool found = false;

        // As with the instance-ID search, a null or empty DUID returns -1 without scanning.
        if (!string.IsNullOrEmpty(duid))
        {
            string lowerCasedDUID = duid.ToLower();
            while (!found && (ret_val < this.deviceArray.Count))
            {
                // A DUID is DeviceID, then the slash constant, then DeviceInstanceID, compared
                // without regard to case. If the slash constant is "/", the device "ABC" with
                // instance "1" matches the DUID "abc/1".
                if (lowerCasedDUID == this.deviceArray[ret_val].DeviceID.ToLower() + ConstantName.SLASH_CHARACTER + this.deviceArray[ret_val].DeviceInstanceID.ToLower())
                {
                    found = true;
                }
                else
                {
                    ret_val++;
                }
            }
        }

        if (!found)
        {
            ret_val = Constants.Invalid;
        }

        return ret_val;
    }

    /// <summary>
    /// Gets the first device from the list by a base device ID (not unique).  Not recommended since base device IDs are shareable across multiple devices, but useful when devices of different types are needed and the caller doesn't care which particular instance is returned
    /// </summary>
    /// <param name="deviceID">The device's Device ID to look for the matching device ID from the device list</param>
    /// <returns>The first device from the list matching the requested base device ID</returns>
    public IListDevice? GetFirstByDeviceID(string deviceID)
    {
        IListDevice? ret_val = null;
        int index = this.FindFirstIndexByDeviceID(deviceID);
        if (index != Constants.Invalid)
        {
            ret_val = this.deviceArray[index];
        }

        return ret_val;
    }

    /// <summary>
    /// Find the index of the first device in the list by a base device ID, an index for which the full device ID might be isolated (The full device ID is the concatenation of the device ID and it's unique device instance ID)
    /// </summary>
    /// <param name="fullDeviceID">The device's base Device ID combined with it's unique device instance ID</param>
    /// <returns>The index of the first device from the list by it's full device ID (device id and instance id separated by a CDX deilimeter) </returns>
    public int FindFirstIndexByFullDeviceID(string fullDeviceID)
    {
        // The full ID is split into its base device ID and instance ID, and both must then match
        // the same entry.
        return this.FindFirstIndexByDeviceIDAndDeviceInstanceID(Formatting.CollectOnlyDeviceID(fullDeviceID), Formatting.CollectDeviceInstanceID(fullDeviceID));
    }

    /// <summary>
    /// Find the index of the first device in the list by a base device ID (not unique).
    /// </summary>
    /// <param name="deviceID">Not recommended since base device IDs are shareable across multiple devices, but useful when devices of different types are needed and the caller doesn't care which particular instance is returned</param>
    /// <returns>The index of the first device from the list matching the requested base device ID</returns>
    public int FindFirstIndexByDeviceID(string deviceID)
    {
        // This search has no null or empty guard. A null deviceID throws on ToLower once the list
        // has at least one entry. An empty one can still match a device whose DeviceID is empty.
        int ret_val = 0;
        bool found = false;
        while (!found && (ret_val < this.deviceArray.Count))
        {
            // Only the base ID is compared, so any of several devices sharing it could match, and
            // the one with the lowest index is returned.
            if (deviceID.ToLower() == this.deviceArray[ret_val].DeviceID.ToLower())
            {
                found = true;
            }
            else
            {
                ret_val++;
            }
        }

        if (!found)
        {
            ret_val = Constants.Invalid;
        }

        return ret_val;
    }

    /// <summary>
    /// Gets the device from the list by a device and instance id.
    /// </summary>
    /// <param name="deviceID">The device id to match.</param>
    /// <param name="deviceInstanceID">The device instance id to match.</param>
    /// <returns>The device that belongs to the device and instance id, else returns null.</returns>
    public IListDevice? GetFirstByDeviceIDAndDeviceInstanceID(string deviceID, string deviceInstanceID)
    {
        IListDevice? ret_val = null;
        int index = this.FindFirstIndexByDeviceIDAndDeviceInstanceID(deviceID, deviceInstanceID);
        if (index != Constants.Invalid)
        {
            ret_val = this.deviceArray[index];
        }

        return ret_val;
    }

    /// <summary>
    /// Find the index by a device and instance id.
    /// </summary>
    /// <param name="deviceID">The device id to match.</param>
    /// <param name="deviceInstanceID">The device instance id to match.</param>
    /// <returns>The index of a device from the total list that belongs in the list with the device and instance id, else returns -1.</returns>
    public int FindFirstIndexByDeviceIDAndDeviceInstanceID(string deviceID, string deviceInstanceID)
    {
        // Both IDs must match the same entry without regard to case. A null argument throws once
        // the list is non-empty.
        int ret_val = 0;
        bool found = false;
        while (!found && (ret_val < this.deviceArray.Count))
        {
            if ((deviceID.ToLower() == this.deviceArray[ret_val].DeviceID.ToLower()) && (deviceInstanceID.ToLower() == this.deviceArray[ret_val].DeviceInstanceID.ToLower()))
            {
                found = true;
            }
            else
            {
                ret_val++;
            }
        }

        if (!found)
        {
            ret_val = Constants.Invalid;
        }

        return ret_val;
    }
}
