/*
 * Main window model that shows either the storage list or a no-disks screen as its single active
 * item. It fills the list on initialization and then picks the active item again whenever the
 * list's collection changes or a storage item arrives or departs. On the first view load it queues
 * the intro dialog and records in user settings that it was shown. It also exposes exit, about and
 * update-check commands.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using IXDEFEN.Core;
using IXDEFEN.Dialogs;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;
using StorageItems;

namespace MainApp.ViewModels
{
    [PerRequest(typeof(MainWindowViewModel))]
    internal class MainWindowViewModel : Conductor<Screen>.Collection.OneActive
    {
        private readonly StorageItemProvider _storageItemProvider;
        private readonly StorageListViewModel _diskList;
        private readonly ICommand _showIntroWindowCommand;

        public ICommand ExitApp { get; } = new DelegateCommand(() =>
        {
            // Shutdown ends the whole application, not only this window.
            Application.Current.Shutdown();
        });

        public ICommand ShowAbout { get; } = new DelegateCommand(() =>
        {
            AboutWindow aboutWindow = new AboutWindow
            {
                MsiUpgradeCode = "{7f6d82c5-66cf-4488-a1f9-a1b39079c777}",
                LearnMoreUrl = @"https://go.vendor.example/diskperformance/windows",
                LearnMoreUrlText = @"vendor.example"
            };
            aboutWindow.ShowDialog();
        });

        public ICommand CheckForUpdates { get; } = new StartProcessCommand("IXDEFEN Product Updates");

        public MainWindowViewModel(IEventAggregator eventAggregator,
            StorageItemProvider storageItemProvider,
            StorageListViewModel diskList,
            HeaderViewModel headerView,
            Modules.IntroWindow.ShowIntroWindowCommand showIntroWindowCommand)
        {
            _storageItemProvider = storageItemProvider;
            _diskList = diskList;
            HeaderView = headerView;
            _showIntroWindowCommand = showIntroWindowCommand;

            // The returned task is discarded, so the switch is not awaited here and its exceptions
            // are not observed by this handler.
            _diskList.Items.CollectionChanged += (s, e) =>
            {
                UpdateActiveItemAsync();
            };
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);

            // The list is filled before the first pick, so the no-disks screen appears only when
            // population yields no items.
            await _diskList.PopulateAsync();

            await UpdateActiveItemAsync();            
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            if (!Properties.Settings.Default.DidShowIntroWindow)
            {
                // We're using invoke async to push this to the end of 
                // the message queue.  If we call this directly, we won't
                // have a dialog window to be an owner.

                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    _showIntroWindowCommand.Execute(null);

                    // The flag is saved right after the command runs, so later view loads skip the
                    // intro even if the dialog is still open.
                    Properties.Settings.Default.DidShowIntroWindow = true;
                    Properties.Settings.Default.Save();
                });
            }
        }

        private async Task UpdateActiveItemAsync()
        {
            // Switches only when the other kind is active, so repeated calls neither reactivate
            // the list nor create more no-disks screens. For example, when the list goes from 0 to
            // 1 items while the no-disks screen is active, the list is activated; going from 1 to
            // 2 items returns early.
            if (_diskList.Items.Any())
            {
                if (ActiveItem is StorageListViewModel)
                    return;

                await ActivateItemAsync(_diskList);
            }
            else
            {
                if (ActiveItem is NoDisksViewModel)
                    return;

                await ActivateItemAsync(new NoDisksViewModel());
            }
        }

        public async Task HandleAsync(Messages.StorageItemArrived message, CancellationToken cancellationToken)
        {
            await UpdateActiveItemAsync();
        }

        public async Task HandleAsync(Messages.StorageItemDeparted message, CancellationToken cancellationToken)
        {
            await UpdateActiveItemAsync();
        }

        public HeaderViewModel HeaderView { get; }
    }
}
