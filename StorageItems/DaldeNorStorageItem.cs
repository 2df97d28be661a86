using Core;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.DaldeNor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StorageItems
{
    /// <summary>
    /// One item for an enclosure device, covering the disk drives in its slots. Equality and
    /// hashing follow the enclosure device.
    /// </summary>
    class DaldeNorStorageItem : IStorageItem
    {
        private readonly IDeviceProvider _deviceProvider;
        private readonly IStorageProvider _storageProvider;

        public DaldeNorStorageItem(IDeviceProvider deviceProvider, IStorageProvider storageProvider, IIxdefenDevice ixdefenDevice)
        {
            _deviceProvider = deviceProvider;
            _storageProvider = storageProvider;
            IxdefenDevice = ixdefenDevice;
        }

        public string FriendlyName
        {
            get
            {
                // The disk number is prefixed only when there is one slot holding exactly one
                // disk, e.g. "Disk 2: " plus the name.
                if (Slots.Count() == 1)
                {
                    var disks = Disks.ToArray();
                    if (disks.Count() == 1)
                        return $"Disk {disks.First().DeviceNumber}: {IxdefenDevice.Name}";
                }
                return IxdefenDevice.Name;
            }
        }
        public IIxdefenDevice IxdefenDevice { get; }
        public IEnumerable<ISlot> Slots => IxdefenDevice.Slots;
        public IEnumerable<IDisk> Disks
        {
            get
            {
                // Only slots holding a disk-drive class device count; empty slots and other
                // devices are skipped.
                var diskDevices = IxdefenDevice.Slots.Select(s => s.CurrentDevice).Where(d => d != null)
                    .Where(d => d.Class?.ClassGuid == DeviceClasses.GUID_DEVCLASS_DISKDRIVE).ToList();
                return _storageProvider.Disks.Where(d => diskDevices.Contains(d.DeviceInterface.Device)).ToList();
            }
        }

        public PerformanceSetting GetPerformanceSetting()
        {
            var settings = Slots.Select(s => s.CurrentDevice).Where(d => d != null)
                .Where(d => d.Class?.ClassGuid == DeviceClasses.GUID_DEVCLASS_DISKDRIVE)
                .Select(d => d.TryGetInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK, out var di) ? di : null)
                .Where(di => di != null).ToList()
                .Select(di => DiskPerformanceSettingsService.GetValue(di))
                .Distinct()
                .ToArray();
            // A single shared setting is returned as is. Disks that differ, or no disks at all,
            // give Undefined.
            return settings.Count() == 1 ? settings.Single() : PerformanceSetting.Undefined;
        }

        public override string ToString() => IxdefenDevice.ToString();
        public override int GetHashCode() => IxdefenDevice.GetHashCode();
        public override bool Equals(object obj) => IxdefenDevice.Equals((obj as DaldeNorStorageItem)?.IxdefenDevice);
        public Uri IconUri => new Uri(this.IxdefenDevice.IconUri ?? "pack://application:,,,/StorageItems;component/Resources/DiskIcon.png");
    }
}
