/*
 * Keeps a lock-guarded set of storage items drawn from two sources: single disks from the storage
 * provider and, when enclosure grouping is on, enclosure devices whose slots hold a disk drive.
 * Handlers attached in the constructor add and remove items and raise arrival, departure and
 * slot-change events. The grouping setting is read once from the registry at construction. The set
 * is filled lazily on the first read of StorageItems, which replays current enclosures and then
 * current disks through the same arrival handlers.
 */
using IXDEFEN.Core;
using Microsoft.Win32;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.DaldeNor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace StorageItems
{

    public class StorageItemProvider : Disposable, IStartable
    {
        /// <summary>
        /// When true, a disk claimed by an enclosure is represented by the enclosure's item and
        /// never gets a single-disk item of its own.
        /// </summary>
        private readonly bool _groupByEnclosure;
        private readonly IDeviceProvider _deviceProvider;
        private readonly IStorageProvider _storageProvider;
        private readonly IIxdefenDeviceProvider _ixdefenDeviceProvider;
        /// <summary>
        /// Guarded by _lock, so Populate runs at most once, on the first read of StorageItems.
        /// </summary>
        private bool _didPopulate;
        private readonly object _lock = new object();
        /// <summary>
        /// Duplicates are rejected through the items' own equality, and every read and write
        /// happens under _lock.
        /// </summary>
        private readonly HashSet<IStorageItem> _storageItems = new HashSet<IStorageItem>();

        public StorageItemProvider(IDeviceProvider deviceProvider, IStorageProvider storageProvider, IIxdefenDeviceProvider ixdefenDeviceProvider)
        {
            _deviceProvider = deviceProvider;
            _storageProvider = storageProvider;
            _ixdefenDeviceProvider = ixdefenDeviceProvider;
            _groupByEnclosure = GetGroupByEnclosureSetting();
            // Handlers are attached before any population, so a disk that arrives before the first
            // read is added here; the later replay in Populate then finds it already in the set
            // and raises no second event.
            _storageProvider.DiskArrived += (sender, e) => OnDiskArrived(e.Disk);
            _storageProvider.DiskDeparted += (sender, e) => OnDiskDeparted(e.Disk);
            _ixdefenDeviceProvider.DeviceArrived += (sender, e) => OnIxdefenDeviceArrived(e.Device);
            _ixdefenDeviceProvider.DeviceDeparted += (sender, e) => OnIxdefenDeviceDeparted(e.Device);
            _ixdefenDeviceProvider.SlotDeviceChanged += (sender, e) => OnIxdefenSlotDeviceChanged(e.Slot);
        }


        protected override void Dispose(bool disposing) { }


        public event EventHandler<StorageItemEventArgs> StorageItemArrived;
        public event EventHandler<StorageItemEventArgs> StorageItemDeparted;
        public event EventHandler<StorageItemSlotEventArgs> SlotDeviceChanged;

        private void OnIxdefenDeviceDeparted(IIxdefenDevice device)
        {
            IStorageItem storageItem;
            lock (_lock)
            {
                // If no enclosure item matches, storageItem is null, nothing is removed and no
                // event is raised.
                storageItem = _storageItems.OfType<DaldeNorStorageItem>().Where(si => si.IxdefenDevice.Equals(device)).FirstOrDefault();
                _storageItems.Remove(storageItem);
            }
            if (storageItem != null)
            {
                // The sender here is the departed device, whereas arrival events pass the provider
                // itself as sender.
                StorageItemDeparted?.Invoke(device, new StorageItemEventArgs(storageItem));
            }
        }

        private void OnIxdefenSlotDeviceChanged(ISlot slot)
        {
            // Without grouping, enclosure items are never created, so there is nothing for a slot
            // change to update.
            if (!_groupByEnclosure) return;

            lock (_lock)
            {
                bool hasCurrentDisk = slot.Container.Slots.Where(s => s.CurrentDevice != null)
                    .Where(s => s.CurrentDevice.Class.ClassGuid == DeviceClasses.GUID_DEVCLASS_DISKDRIVE).Any();
                IStorageItem existingItem = _storageItems.OfType<DaldeNorStorageItem>().Where(si => si.IxdefenDevice.Equals(slot.Container)).FirstOrDefault();
                // There are three outcomes. If a disk remains and an item exists, the slot change
                // is forwarded. If a disk remains and no item exists, one is created, for example
                // when the first disk goes into an empty enclosure. If no disk remains, an
                // existing item is removed.
                if (hasCurrentDisk)
                {
                    if (existingItem != null)
                    {
                        // All three events in this method are raised while _lock is held, so
                        // subscribers run inside the lock.
                        SlotDeviceChanged?.Invoke(this, new StorageItemSlotEventArgs(slot));
                    }
                    else
                    {
                        IStorageItem storageItem = new DaldeNorStorageItem(_deviceProvider, _storageProvider, slot.Container);
                        _storageItems.Add(storageItem);
                        StorageItemArrived?.Invoke(this, new StorageItemEventArgs(storageItem));
                    }
                }
                else
                {
                    if (existingItem != null)
                    {
                        _storageItems.Remove(existingItem);
                        StorageItemDeparted?.Invoke(slot.Container, new StorageItemEventArgs(existingItem));
                    }
                }
            }
        }

        private void OnIxdefenDeviceArrived(IIxdefenDevice device)
        {
            IStorageItem storageItem = null;
            lock (_lock)
            {
                // Returning here releases the lock, so with grouping off this handler does
                // nothing.
                if (!_groupByEnclosure) return;

                // Only an enclosure with at least one disk drive in a slot gets an item now; an
                // empty enclosure can still get one later through the slot-change handler.
                if (device.Slots.Select(s => s.CurrentDevice).Where(d => d != null)
                    .Where(d => d.Class?.ClassGuid == DeviceClasses.GUID_DEVCLASS_DISKDRIVE).Any())
                {
                    storageItem = new DaldeNorStorageItem(_deviceProvider, _storageProvider, device);
                    // Add returns false when an equal item is already present, for example one
                    // created by the slot-change handler, and in that case no arrival event is
                    // raised.
                    if (!_storageItems.Add(storageItem)) return;
                }
            }

            // The event is raised after the lock is released, unless this runs from Populate,
            // where the caller's lock is still held.
            if (storageItem != null)
            {
                StorageItemArrived?.Invoke(this, new StorageItemEventArgs(storageItem));

            }
        }

        private void OnDiskDeparted(IDisk disk)
        {
            IStorageItem storageItem;
            lock (_lock)
            {
                // A single-disk item always wraps exactly one disk, so Single() picks it out for
                // the comparison.
                storageItem = _storageItems.OfType<SingleDiskStorageItem>().Where(si => si.Disks.Single().Equals(disk)).FirstOrDefault();
                _storageItems.Remove(storageItem);
            }
            if (storageItem != null)
            {
                StorageItemDeparted?.Invoke(disk, new StorageItemEventArgs(storageItem));
            }
        }

        private bool IsInAnyEnclosure(IDisk disk) => IsInAnyEnclosure(disk.DeviceInterface.Device);
        /// <summary>
        /// A disk counts as part of an enclosure when the enclosure provider claims the disk's
        /// underlying device.
        /// </summary>
        private bool IsInAnyEnclosure(IDevice device) => _ixdefenDeviceProvider.IsClaimedByIxdefenDevice(device);

        private void OnDiskArrived(IDisk disk)
        {
            IStorageItem storageItem = null;
            lock (_lock)
            {
                // With grouping on, a claimed disk is covered by its enclosure's item and is
                // skipped here.
                if (_groupByEnclosure && IsInAnyEnclosure(disk)) { return; }

                storageItem = new SingleDiskStorageItem(disk);
                if (!_storageItems.Add(storageItem)) return;
            }
            if (storageItem != null)
            {
                StorageItemArrived?.Invoke(this, new StorageItemEventArgs(storageItem));
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while events keep
        /// changing the set.
        /// </summary>
        public IEnumerable<IStorageItem> StorageItems
        {
            get
            {
                lock (_lock)
                {
                    // The flag is set before Populate runs. The handlers Populate calls take _lock
                    // again on the same thread, which the reentrant lock allows, so their events
                    // fire while this getter still holds the lock.
                    if (!_didPopulate)
                    {
                        _didPopulate = true;
                        Populate();
                    }
                    return _storageItems.ToList();
                }
            }
        }

        /// <summary>
        /// Grouping defaults to true. Only an int (DWORD) value is read, and it is true when
        /// nonzero, so a GroupByEnclosure value of 0 turns grouping off. A missing key or a value
        /// of another type keeps the default.
        /// </summary>
        private bool GetGroupByEnclosureSetting()
        {
            bool groupByEnclosure = true;
            RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey(@"Software\IXDEFEN\Disk Performance\CurrentVersion\Settings");
            if (settingsKey != null)
            {
                using (settingsKey)
                {
                    object value = settingsKey.GetValue("GroupByEnclosure");
                    if (value is int intValue)
                    {
                        groupByEnclosure = Convert.ToBoolean(intValue);
                    }
                }
            }
            return groupByEnclosure;
        }

        /// <summary>
        /// Nothing to start, because the items are loaded on the first read of StorageItems.
        /// </summary>
        public void Start() { }

        private void Populate()
        {
            // Enclosures are replayed first, then every disk is replayed; disks claimed by an
            // enclosure are filtered out in OnDiskArrived.
            if (_groupByEnclosure)
            {
                foreach (IIxdefenDevice device in _ixdefenDeviceProvider.Devices)
                {
                    OnIxdefenDeviceArrived(device);
                }
            }
            foreach (IDisk disk in _storageProvider.Disks)
            {
                OnDiskArrived(disk);
            }
        }
    }
}
