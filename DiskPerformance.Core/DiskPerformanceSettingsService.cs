namespace Core
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using Core.Native;
    using EventLogs;
    using IXDEFEN.Devices;
    using IXDEFEN.NativeIO;

    /// <summary>
    /// Reads and applies a disk's performance setting through two device properties: the hotplug
    /// flag and the write cache.
    /// </summary>
    public static class DiskPerformanceSettingsService
    {
        public static void SetValue(IDeviceInterface diskInterface, PerformanceSetting value, String eventSourceName, Boolean isAutomaticRequest)
        {
            // Every event entry below carries the device instance ID as raw data; EventLogService
            // decodes it with StringHelper.FromRawData to tell which disk changed.
            var instanceIdRawData = StringHelper.ToRawData(diskInterface.Device.InstanceID);

            try
            {
                Int32 rawSettingValue;

                // An automatic request never overrides a manual choice: a stored manual setting
                // other than Undefined wins. Manual requests always proceed.
                if (isAutomaticRequest && diskInterface.Device.Properties.TryGetValue(PropertyKeys.DEVPKEY_IXDEFEN_DiskPerformance_ManualPerformanceSetting, out rawSettingValue)
                    && rawSettingValue != (Int32) PerformanceSetting.Undefined)
                {
                    EventLog.WriteEntry(eventSourceName, $"Ignoring automatic performance setting for manually-configured device {diskInterface.Device.FriendlyName}.", EventLogEntryType.Information, (Int32)SharedEventID.AutomaticDiskSettingIgnored, 0, instanceIdRawData);
                    return;
                }

                Boolean betterPerformance;

                // Undefined, or any value outside the two known settings, throws here; the outer
                // catch then logs it as a failed change and rethrows.
                switch (value)
                {
                    case PerformanceSetting.BetterPerformance:
                        betterPerformance = true;
                        break;
                    case PerformanceSetting.QuickerRemoval:
                        betterPerformance = false;
                        break;
                    default:
                        throw new ArgumentException();
                }

                using (var disk = NativeFile.OpenDevice(diskInterface.FilePath, NativeFile.DeviceAccessFlags.SetProperties | NativeFile.DeviceAccessFlags.ReadAttributes))
                {
                    // Hotplug step. BetterPerformance clears DeviceHotplug and QuickerRemoval sets
                    // it. The structure is read first so its other fields go back as the device
                    // reported them. Errors in this step are swallowed, so the cache step still
                    // runs.
                    try
                    {
                        using (var hotplugInfo = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_HOTPLUG_INFO))))
                        {
                            disk.DeviceIoControl(IOCTL_STORAGE.GET_HOTPLUG_INFO, input: null, output: hotplugInfo);
                            var hotplugInfoStructure = hotplugInfo.PtrToStructure<STORAGE_HOTPLUG_INFO>();

                            if (betterPerformance)
                            {
                                hotplugInfoStructure.DeviceHotplug = false;

                                hotplugInfo.StructureToPtr(hotplugInfoStructure);
                                disk.DeviceIoControl(IOCTL_STORAGE.SET_HOTPLUG_INFO, input: hotplugInfo);
                            }
                            else
                            {
                                hotplugInfoStructure.DeviceHotplug = true;

                                hotplugInfo.StructureToPtr(hotplugInfoStructure);
                                disk.DeviceIoControl(IOCTL_STORAGE.SET_HOTPLUG_INFO, input: hotplugInfo);
                            }
                        }
                    }
                    catch
                    {
                    }

                    // Cache step. Same read-modify-write: the write cache is enabled for
                    // BetterPerformance and disabled for QuickerRemoval. Errors here are swallowed
                    // too.
                    try
                    {
                        using (var cacheInfo = HGlobal.Alloc(Marshal.SizeOf(typeof(DISK_CACHE_INFORMATION))))
                        {
                            disk.DeviceIoControl(IOCTL_DISK.GET_CACHE_INFORMATION, input: null, output: cacheInfo);
                            var cacheInfoStructure = cacheInfo.PtrToStructure<DISK_CACHE_INFORMATION>();

                            if (betterPerformance)
                            {
                                cacheInfoStructure.WriteCacheEnabled = true;

                                cacheInfo.StructureToPtr(cacheInfoStructure);
                                disk.DeviceIoControl(IOCTL_DISK.SET_CACHE_INFORMATION, input: cacheInfo);
                            }
                            else
                            {
                                cacheInfoStructure.WriteCacheEnabled = false;

                                cacheInfo.StructureToPtr(cacheInfoStructure);
                                disk.DeviceIoControl(IOCTL_DISK.SET_CACHE_INFORMATION, input: cacheInfo);
                            }
                        }
                    }
                    catch
                    {
                    }
                    
                    // Reached even if either step above failed, so the stored setting can differ
                    // from the device state. Automatic and manual requests are stored under
                    // separate property keys.
                    diskInterface.Device.Properties.SetValue(isAutomaticRequest ? PropertyKeys.DEVPKEY_IXDEFEN_DiskPerformance_AutomaticPerformanceSetting : PropertyKeys.DEVPKEY_IXDEFEN_DiskPerformance_ManualPerformanceSetting, (Int32)value);
                }

                // EventLogService watches for this event ID and the failure ID below to refresh
                // the UI.
                EventLog.WriteEntry(eventSourceName, $"{(isAutomaticRequest ? "Automatically changed" : "Changed")} performance setting to {value} for {diskInterface.Device.FriendlyName}.", EventLogEntryType.Information, (Int32) SharedEventID.DiskSettingChangeSucceeded, 0, instanceIdRawData);
            }
            catch (Exception exception)
            {
                // Only failures outside the two swallowed steps get here, such as opening the
                // device or writing the property. They are logged with the failure ID and rethrown
                // to the caller.
                EventLog.WriteEntry(eventSourceName, $"Failed to {(isAutomaticRequest ? "autmatically change" : "change")} performance setting to {value} for {diskInterface.Device.FriendlyName}: {exception.Message}", EventLogEntryType.Error, (Int32) SharedEventID.DiskSettingChangeFailed, 0, instanceIdRawData);
                throw;
            }
        }

        /// <summary>
        /// Reads only the hotplug flag: set means QuickerRemoval, clear means BetterPerformance.
        /// The write-cache state is not consulted, and Undefined is never returned.
        /// </summary>
        public static PerformanceSetting GetValue(IDeviceInterface diskInterface)
        {
            using (var disk = NativeFile.OpenDevice(diskInterface.FilePath, NativeFile.DeviceAccessFlags.None))
            {
                using (var hotplugInfo = HGlobal.Alloc(Marshal.SizeOf(typeof(STORAGE_HOTPLUG_INFO))))
                {
                    disk.DeviceIoControl(IOCTL_STORAGE.GET_HOTPLUG_INFO, input: null, output: hotplugInfo);
                    return hotplugInfo.PtrToStructure<STORAGE_HOTPLUG_INFO>().DeviceHotplug
                        ? PerformanceSetting.QuickerRemoval
                        : PerformanceSetting.BetterPerformance;
                }
            }
        }
    }
}
