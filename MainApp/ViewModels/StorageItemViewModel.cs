/*
 * Shows one storage item in the list: a title, a details line joining the disk size or occupied
 * slot names with the mounted volume names, the current performance setting as text, and a command
 * that opens the manual settings wizard. Instances come only from the nested Factory, which passes
 * its injected services to the private constructor. The constructor builds the text once and
 * subscribes on the UI thread. Each handler filters messages to this item's disks, slots or
 * volumes and rebuilds on a pool thread. Initialize must be called to load the setting text.
 */
using Caliburn.Micro;
using Core;
using MainApp.Library;
using MainApp.Messages;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Helpers;
using IXDEFEN.DaldeNor;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Wizards.ViewModels;
using PerformanceSettingsUI.Messages;
using PerformanceSettingsUI.ViewModels;
using StorageItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MainApp.ViewModels
{
    /// <summary>
    /// This object represents a storage item accompanied by logic to handle specific actions on the item.
    /// </summary>
    class StorageItemViewModel : PropertyChangedBase,
        IHandle<PerformanceSettingChanged>,
        IHandle<DiskLayoutChanged>,
        IHandle<VolumeArrived>,
        IHandle<VolumeDeparted>,
        IHandle<VolumeChanged>,
        IHandle<VolumeMountPointsChanged>,
        IHandle<StorageItemSlotDeviceChanged>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private readonly ManualSettingWizard.Factory _manualSettingsFactory;
        private string _title;
        private string _details;
        private string _currentSetting;
        /// <summary>
        /// Mounted volumes from the latest refresh, replaced as a whole each time; it starts empty
        /// rather than null.
        /// </summary>
        private IEnumerable<IVolume> _relatedVolumes = Enumerable.Empty<IVolume>();

        /// <summary>
        /// The constructor is private, so this factory is the only way to create an item; callers
        /// supply only the IStorageItem.
        /// </summary>
        [PerRequest]
        public class Factory
        {
            private readonly IEventAggregator _eventAggregator;
            private readonly IWindowManager _windowManager;
            private readonly ManualSettingWizard.Factory _manualSettingsFactory;

            public Factory(IEventAggregator eventAggregator, IWindowManager windowManager, ManualSettingWizard.Factory manualSettingsFactory)
            {
                _eventAggregator = eventAggregator;
                _windowManager = windowManager;
                _manualSettingsFactory = manualSettingsFactory;
            }

            public StorageItemViewModel CreateViewModel(IStorageItem storageItem)
            {
                return new StorageItemViewModel(_eventAggregator, _windowManager, _manualSettingsFactory, storageItem);
            }
        }

        private StorageItemViewModel(IEventAggregator eventAggregator, IWindowManager windowManager, ManualSettingWizard.Factory manualSettingsFactory, IStorageItem storageItem)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            _manualSettingsFactory = manualSettingsFactory;
            this.StorageItem = storageItem;
            // The smallest device number among the item's disks orders the list, so disks 3 and 1
            // give 1; with no disks, DefaultIfEmpty yields the type's default value.
            this.SortValue = storageItem.Disks.Select(d => d.DeviceNumber).DefaultIfEmpty().Min();
            // Title and Details are filled before the view binds; the setting text is left for
            // Initialize.
            this.RefreshProperties();

            this.EditSettings = new DelegateCommand(() =>
            {
                this._windowManager.ShowDialogAsync( this._manualSettingsFactory.CreateViewModel( this.StorageItem ) );
            } );

            // Subscription comes last, so no message reaches a half-built instance.
            eventAggregator.SubscribeOnUIThread(this);
        }

        /// <summary>
        /// Details is the disk part and the volume part joined by " ｜ ", and null or empty parts
        /// are dropped. For example, one ready disk with mounted volumes named A and B gives
        /// "&lt;size&gt; ｜ A, B".
        /// </summary>
        private void RefreshProperties()
        {
            string diskPart = null;
            
            // Prepare the disk part of the value string.

            if (this.StorageItem.Slots.Count() <= 1)
            {
                // With zero or one slot, SingleOrDefault returns null when there are no disks and
                // throws when there are several. A missing or not-ready disk leaves the disk part
                // null.
                var disk = this.StorageItem.Disks.SingleOrDefault();
                if (disk != null && disk.IsReady)
                    diskPart = ByteSize.ToString(disk.Size);
            }
            else
            {
                // Multi-slot items list the names of slots that currently hold a device: slots
                // named A and B give "Disks A, B", and only A gives "Disk A".
                var diskNames = this.StorageItem.Slots
                    .Where(s => s.CurrentDevice is not null)
                    .Select(s => s.Name)
                    .ToArray();

                if (diskNames.Any())
                {
                    diskPart = string.Format(
                        diskNames.Count() == 1 ? "Disk {0}" : "Disks {0}",
                        string.Join(", ", diskNames)
                    );
                }
                else
                {
                    diskPart = "No disks"; // Is this even possible?
                }
            }


            // Prepare the volume(s) part of the value string.
            string volumePart = null;

            // Only volumes with at least one mount point count. The list is materialised, so
            // VolumeDeparted compares against this snapshot.
            this._relatedVolumes = this.StorageItem.Disks
                .SelectMany(d => d.RelatedVolumes)
                .Where(v => v.MountPoints.Any())
                .ToList();

            if (this._relatedVolumes.Any())
            {
                volumePart = string.Join(", ", this._relatedVolumes.Select(volume => volume.FriendlyName));
            }

            // When both parts are null or empty, Details becomes an empty string.
            var parts = new string?[]{ diskPart, volumePart }.Where(part => !string.IsNullOrEmpty(part));

            this.Title = StorageItem.FriendlyName;
            this.Details = string.Join( " ｜ ", parts );
        }

        /// <summary>
        /// Runs the same rebuild as the message handlers, synchronously on the caller's thread.
        /// </summary>
        internal void OnDiskModified()
        {
            // Make sure our collection of mounted volumes is updated.
            RefreshProperties();
        }

        public IStorageItem StorageItem { get; }

        /// <summary>
        /// Hashing and equality follow StorageItem, so two view models for the same item are equal;
        /// the list depends on this in its Except and Contains checks.
        /// </summary>
        public override int GetHashCode()
        {
            return this.StorageItem.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as StorageItemViewModel;
            // A null or foreign object passes null to StorageItem.Equals.
            return this.StorageItem.Equals(other?.StorageItem);
        }

        public object SortValue { get; }

        public string Title
        {
            get => _title;
            private set => Set(ref _title, value);
        }

        public string Details
        {
            get => _details;
            private set => Set(ref _details, value);
        }

        public string CurrentSetting
        {
            get => _currentSetting;
            private set => Set(ref _currentSetting, value);
        }

        public ICommand EditSettings { get; }

        /// <summary>
        /// Kept out of the constructor so the list can run it on a background task after adding the
        /// item.
        /// </summary>
        public void Initialize()
        {
            this.RefreshSetting();
        }


        /// <summary>
        /// Only the two known settings change the text; any other value leaves CurrentSetting as it
        /// was. Any exception while reading clears it to null.
        /// </summary>
        internal void RefreshSetting()
        {
            try
            {
                var setting = this.StorageItem.GetPerformanceSetting();

                if (setting == PerformanceSetting.BetterPerformance)
                    this.CurrentSetting = "Better performance";
                else if (setting == PerformanceSetting.QuickerRemoval)
                    this.CurrentSetting = "Quicker removal";
            }
            catch
            {
                this.CurrentSetting = null;
            }
        }

        #region handling external messages

        /// <summary>
        /// Every PerformanceSettingChanged message triggers a reread, whichever item it concerns.
        /// </summary>
        public Task HandleAsync(PerformanceSettingChanged message, CancellationToken cancellationToken)
        {
            return Task.Run(() => this.RefreshSetting());
        }


        /// <summary>
        /// Only a layout change on one of this item's disks triggers a rebuild.
        /// </summary>
        public async Task HandleAsync(DiskLayoutChanged message, CancellationToken cancellationToken)
        {
            if (this.StorageItem.Disks.Contains(message.Disk))
            {
                await Task.Run(() => this.RefreshProperties());
            }
        }

        /// <summary>
        /// The wait comes before the disk check, so every arrival waits three seconds, and the
        /// match uses the item's disks as they stand after the wait.
        /// </summary>
        public async Task HandleAsync(VolumeArrived message, CancellationToken cancellationToken)
        {
            // make sure we clear all internal state so we don't keep references to the Volume.
            await Task.Run(async () =>
            {
                // We'll wait three seconds to give the system a chance to sync and let things settle before we reinspect the volumes
                await Task.Delay(TimeSpan.FromSeconds(3));

                if (this.StorageItem.Disks.Intersect(message.Volume.RelatedDisks).Any())
                {
                    this.RefreshProperties();
                }
            });
        }

        /// <summary>
        /// Unlike an arrival, the disk check runs first, and only a matching change waits one
        /// second before rebuilding.
        /// </summary>
        public async Task HandleAsync(VolumeChanged message, CancellationToken cancellationToken)
        {
            if (this.StorageItem.Disks.Intersect(message.Volume.RelatedDisks).Any())
            {
                // make sure we clear all internal state so we don't keep references to the Volume.
                await Task.Run(async () =>
                {
                    await Task.Delay(TimeSpan.FromSeconds(1));

                    this.RefreshProperties();
                });
            }
        }

        /// <summary>
        /// A mount point change can add or drop a volume from Details, because only mounted volumes
        /// are listed.
        /// </summary>
        public async Task HandleAsync(VolumeMountPointsChanged message, CancellationToken cancellationToken)
        {
            if (this.StorageItem.Disks.Intersect(message.Volume.RelatedDisks).Any())
            {
                // make sure we clear all internal state so we don't keep references to the Volume.
                await Task.Run(() => this.RefreshProperties());
            }
        }

        /// <summary>
        /// Matching uses the snapshot from the last refresh, so a departing volume that was never
        /// mounted causes no rebuild.
        /// </summary>
        public async Task HandleAsync(VolumeDeparted message, CancellationToken cancellationToken)
        {
            if (this._relatedVolumes.Contains(message.Volume))
            {
                // make sure we clear all internal state so we don't keep references to the Volume.
                await Task.Run(() => this.RefreshProperties());
            }
        }

        /// <summary>
        /// A change of slot device alters the occupied slot names for multi-slot items and the disk
        /// read for single-slot ones.
        /// </summary>
        public async Task HandleAsync(StorageItemSlotDeviceChanged message, CancellationToken cancellationToken)
        {
            if (this.StorageItem.Slots.Contains(message.Slot))
            {
                await Task.Run(() => this.RefreshProperties());
            }
        }

        #endregion handling external messages


        /// <summary>
        /// The URI to the icon image that should be shown for this device.
        /// </summary>
        public Uri IconUri => this.StorageItem.IconUri;
    }
}
