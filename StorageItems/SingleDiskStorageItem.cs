/*
 * Wraps one disk as a storage item with no slots, taking its name from the disk and its
 * performance setting from DiskPerformanceSettingsService, keyed by the disk's device interface.
 */
using Core;
using IXDEFEN.Devices.Storage;
using IXDEFEN.DaldeNor;
using System;
using System.Collections.Generic;

namespace StorageItems
{
    class SingleDiskStorageItem : IStorageItem
    {
        private readonly IDisk _disk;

        public SingleDiskStorageItem(IDisk disk)
        {
            _disk = disk;
        }

        public string FriendlyName => _disk.FriendlyName;
        public IEnumerable<IDisk> Disks => new[] { _disk };
        public IEnumerable<ISlot> Slots => Array.Empty<ISlot>();

        public PerformanceSetting GetPerformanceSetting() => DiskPerformanceSettingsService.GetValue(_disk.DeviceInterface);

        public override string ToString() => _disk.FriendlyName;
        public override int GetHashCode() => _disk.GetHashCode();
        /// <summary>
        /// Equality and hash code follow the wrapped disk, so the provider's set treats two
        /// wrappers of equal disks as one item.
        /// </summary>
        public override bool Equals(object obj) => _disk.Equals((obj as SingleDiskStorageItem)?._disk);
        public Uri IconUri => new Uri("pack://application:,,,/StorageItems;component/Resources/DiskIcon.png");
    }
}
