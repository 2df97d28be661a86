/*
 * Relays storage change events as event aggregator messages. The constructor subscribes to the
 * disk layout event and four volume events on the storage provider. It also subscribes to the
 * arrival, departure and slot device events on the storage item provider. Each event's payload is
 * wrapped in the matching message and published on a background thread. The subscriptions are made
 * once, at construction.
 */
using Caliburn.Micro;
using MainApp.Messages;
using IXDEFEN.Devices.Storage;
using IXDEFEN.DaldeNor;
using IXDEFEN.RocketApp;
using StorageItems;

namespace MainApp.Services
{
    [Singleton(typeof(StorageMessagesService))]
    class StorageMessagesService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly StorageItemProvider _storageItemProvider;
        private readonly IStorageProvider _storageProvider;
        private readonly IIxdefenDeviceProvider _ixdefenDeviceProvider;

        public StorageMessagesService(IEventAggregator eventAggregator, 
            StorageItemProvider storageItemProvider, 
            IStorageProvider storageProvider,
            IIxdefenDeviceProvider ixdefenDeviceProvider)
        {
            // The aggregator is assigned before any subscription, because every handler below
            // publishes through it.
            _eventAggregator = eventAggregator;
            _ixdefenDeviceProvider = ixdefenDeviceProvider;

            // Listen to storage provider events

            _storageProvider = storageProvider;

            // Disk and volume events go through the named handlers below, while storage item
            // events are published inline; both paths publish in the same way.
            _storageProvider.DiskLayoutChanged += (sender, e) => OnDiskLayoutChanged(e.Disk);

            _storageProvider.VolumeArrived += (sender, e) => OnVolumeArrived(e.Volume);
            _storageProvider.VolumeDeparted += (sender, e) => OnVolumeDeparted(e.Volume);
            _storageProvider.VolumeChanged += (sender, e) => OnVolumeChanged(e.Volume);
            _storageProvider.VolumeMountPointsChanged += (sender, e) => OnVolumeMountPointsChanged(e.Volume);

            // Listen to storage item provider events

            _storageItemProvider = storageItemProvider;

            // Handlers of these messages run on a background thread, not the UI thread.
            _storageItemProvider.StorageItemArrived += (sender, e) => 
                _eventAggregator.PublishOnBackgroundThreadAsync(new StorageItemArrived(e.StorageItem));

            _storageItemProvider.StorageItemDeparted += (sender, e) =>
                _eventAggregator.PublishOnBackgroundThreadAsync(new StorageItemDeparted(e.StorageItem));

            _storageItemProvider.SlotDeviceChanged += (sender, e) =>
                _eventAggregator.PublishOnBackgroundThreadAsync(new StorageItemSlotDeviceChanged(e.Slot));
        }

        /// <summary>
        /// These handlers are private and are reached only through the constructor's subscriptions.
        /// </summary>
        private void OnVolumeMountPointsChanged(IVolume volume)
        {
            _eventAggregator.PublishOnBackgroundThreadAsync(new VolumeMountPointsChanged(volume));
        }

        private void OnVolumeChanged(IVolume volume)
        {
            _eventAggregator.PublishOnBackgroundThreadAsync(new VolumeChanged(volume));
        }

        private void OnVolumeDeparted(IVolume volume)
        {
            _eventAggregator.PublishOnBackgroundThreadAsync(new VolumeDeparted(volume));
        }

        private void OnVolumeArrived(IVolume volume)
        {
            _eventAggregator.PublishOnBackgroundThreadAsync(new VolumeArrived(volume));
        }

        /// <summary>
        /// Each event produces a new message object that holds the same disk reference the event
        /// carried.
        /// </summary>
        private void OnDiskLayoutChanged(IDisk disk)
        {
            _eventAggregator.PublishOnBackgroundThreadAsync(new DiskLayoutChanged(disk));
        }

        private void OnIxdefenDeviceArrived(IIxdefenDevice device)
        {
        }

        private void OnIxdefenDeviceDeparted(IIxdefenDevice device)
        {
        }

    }
}
