/*
 * Holds the bindable list of storage item view models, limited to items with at least one
 * supported disk. PopulateAsync builds the initial set off the UI thread, then adds only the items
 * not already present. Arrival and departure messages add or remove single items, and an external
 * setting change makes the affected item reread its setting. Duplicates are kept out through the
 * view models' equality, which follows the storage item. Additions are checked again on the UI
 * thread because population and arrivals can overlap.
 */
using Caliburn.Micro;
using MainApp.Library;
using MainApp.Messages;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Helpers;
using IXDEFEN.Linq;
using IXDEFEN.RocketApp;
using PerformanceSettingsUI.Messages;
using StorageItems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace MainApp.ViewModels
{
    [PerRequest]
    class StorageListViewModel : Screen,
        IHandle<StorageItemArrived>,
        IHandle<StorageItemDeparted>,
        IHandle<DiskPerformanceSettingChangedExternally>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly StorageItemProvider _storageItemProvider;
        private readonly StorageItemViewModel.Factory _itemFactory;

        /// <summary>
        /// Every shown change to Items happens on the UI thread: handlers are subscribed there, and
        /// the other additions go through OnUIThread.
        /// </summary>
        public BindableCollection<StorageItemViewModel> Items { get; } = new BindableCollection<StorageItemViewModel>();

        public StorageListViewModel(IEventAggregator eventAggregator, StorageItemProvider storageItemProvider, StorageItemViewModel.Factory itemFactory)
        {
            this._eventAggregator = eventAggregator;
            this._storageItemProvider = storageItemProvider;
            this._itemFactory = itemFactory;

            // Handlers run on the UI thread, so the departure handler can remove from Items
            // directly.
            eventAggregator.SubscribeOnUIThread(this);

        }

        internal Task PopulateAsync()
        {
            return Task.Run(() =>
            {
                // The name of our storageItems variable returned here is not actually what's
                // important. What's important is that we're fetching a new list of StorageItemViewModels
                // so that we are not subject to changes in the underlying collection of  _storageItemProvider.StorageItems
                IEnumerable<StorageItemViewModel> storageItems = this._storageItemProvider.StorageItems
                    .Where( si => si.Disks.Any( d => SupportedDisksHelper.IsDiskSupported( d ) ) )
                    .Select(si => this._itemFactory.CreateViewModel(si))
                    .ToList();


                this.OnUIThread(() =>
                {
                    // Except uses view model equality, so items that arrived by message while the
                    // list was being built are skipped, and duplicates within the new list
                    // collapse. For example, if the provider has A and B and Items already has B,
                    // only A is added.
                    storageItems = storageItems.Except(this.Items).ToList();

                    this.Items.AddRange(storageItems);

                    // Items appear first and their setting text fills in later. This task is not
                    // awaited, so PopulateAsync can finish before the settings load.
                    Task.Run(() => storageItems.ForEach(vm => vm.Initialize()));
                });
            });
        }

        private bool ContainsStorageItem(IStorageItem storageItem)
        {
            return this.Items.Any(vm => vm.StorageItem.Equals(storageItem));
        }

        /// <summary>
        /// Both early checks run on the handler thread. The view model is then created and its
        /// setting read off the UI thread before it is added.
        /// </summary>
        public Task HandleAsync(StorageItemArrived message, CancellationToken cancellationToken)
        {
            if (this.ContainsStorageItem(message.StorageItem))
                return Task.CompletedTask;

            if (!message.StorageItem.Disks.Any(d => SupportedDisksHelper.IsDiskSupported(d)))
                return Task.CompletedTask;

            return Task.Run(() =>
            {
                var vm = this._itemFactory.CreateViewModel(message.StorageItem);
                vm.Initialize();
                
                this.OnUIThread(() =>
            {
                // Only add the VM if it's not already in our collection.
                if (this.ContainsStorageItem(message.StorageItem))
                    return;
                    this.Items.Add(vm);
                });
            });
        }

        /// <summary>
        /// Removes the first view model whose storage item equals the departed one; an unknown item
        /// leaves the list unchanged.
        /// </summary>
        public Task HandleAsync(StorageItemDeparted message, CancellationToken cancellationToken)
        {
            var itemToRemove = this.Items
                .Where(d => d.StorageItem.Equals(message.StorageItem))
                .FirstOrDefault();

            if (itemToRemove != null)
                this.Items.Remove(itemToRemove);

            return Task.CompletedTask;
        }

        #region Handling Disk message updates
        /// <summary>
        /// When a DiskPerformanceSettingChangedExternally message occurs. This method will get called and we'll check the 
        /// performance setting of the StorageItem's VM that it concerns, which updates itself if it has changed.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task HandleAsync(DiskPerformanceSettingChangedExternally message, CancellationToken cancellationToken)
        {
            // Compares the message's device ID with each disk's device instance ID, ignoring case.
            // Only the first matching item refreshes, and that refresh is not awaited.
            var itemViewModel = this.Items.Where(si => si.StorageItem.Disks.Any(d => d.DeviceInterface.Device.InstanceID.Equals(message.DeviceID, StringComparison.InvariantCultureIgnoreCase))).FirstOrDefault();

            if (itemViewModel != null)
            {
                Task.Run(() => itemViewModel.RefreshSetting());
            }

            return Task.CompletedTask;
        }

        #endregion Handling Disk message updates
    }

}
