/*
 * Builds the main window's view models by hand over a Machine's sample file, with a Caliburn.Micro
 * event aggregator and window manager. The tests then drive them with file edits and published
 * messages. View models change on the UI thread, so every read goes through OnUIThread, and
 * Machine.Eventually polls until the expected state arrives. The last test writes the automatic
 * settings to a registry key, which Mono keeps in files, and Dispose deletes that key before
 * disposing the machine.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Caliburn.Micro;
using Core;
using IXDEFEN.Settings;
using IXDEFEN.Wizards.ViewModels;
using MainApp.Messages;
using MainApp.Modules.AutomaticSettings;
using MainApp.Modules.IntroWindow;
using MainApp.Services;
using MainApp.ViewModels;
using Microsoft.Win32;
using PerformanceSettingsUI.Messages;
using PerformanceSettingsUI.ViewModels;
using StorageItems;
using Xunit;
using AutomaticSettingsPage = MainApp.Modules.AutomaticSettings.ViewModels.SettingsPageViewModel;

namespace DiskPerformance.Tests
{
	/// <summary>The main window's view models over the sample machine, joined as the program's container joins them.</summary>
	public class MainWindowTests : IDisposable
	{
		/// <summary>
		/// The last test asserts that Finish writes its values under this key in the local machine
		/// hive.
		/// </summary>
		private const string KeyName = @"SOFTWARE\IXDEFEN\Disk Performance\CurrentVersion\Settings\AutomaticPerformance";

		private readonly Machine _machine = new Machine();
		private readonly EventAggregator _eventAggregator = new EventAggregator();
		private readonly WindowManager _windowManager = new WindowManager();
		private StorageItemProvider _items;

		public void Dispose()
		{
			// Passing false makes the delete a no-op when the key is absent, as it is after the
			// first two tests.
			Registry.LocalMachine.DeleteSubKeyTree(KeyName, false);
			_machine.Dispose();
		}

		/// <summary>
		/// StartList sets _items, which the second test then passes to MainWindowViewModel, so it
		/// has to run before that view model is built.
		/// </summary>
		private StorageListViewModel StartList()
		{
			_items = _machine.StartStorageItems();
			new StorageMessagesService(_eventAggregator, _items, _machine.Storage, _machine.Ixdefen);
			var itemFactory = new StorageItemViewModel.Factory(_eventAggregator, _windowManager, new ManualSettingWizard.Factory(_eventAggregator));
			return new StorageListViewModel(_eventAggregator, _items, itemFactory);
		}

		/// <summary>Reads the view models on the UI thread, where they change.</summary>
		private static T OnUIThread<T>(Func<T> read)
		{
			// The result is read after Execute.OnUIThread returns, which relies on that call
			// running the action before it returns.
			var value = default(T);
			Execute.OnUIThread(() => value = read());
			return value;
		}

		/// <summary>
		/// Single throws when no item, or more than one, has the title.
		/// </summary>
		private static StorageItemViewModel Item(StorageListViewModel list, string title) => OnUIThread(() => list.Items.Single(i => i.Title == title));

		[Fact]
		public async Task TheListShowsSupportedItemsAndFollowsArrivalsDeparturesAndSettingChanges()
		{
			var list = StartList();
			await list.PopulateAsync();

			// Settings can still be missing after PopulateAsync returns, so the test polls until
			// every item has one.
			Machine.Eventually(() => OnUIThread(() => list.Items.All(i => i.CurrentSetting != null)));
			// Titles are sorted, so the list's own order does not matter. Only three of the file's
			// disks are expected in the list.
			Assert.Equal(new[] { "IXDEFEN Dual Drive Dock", "SanDisk Ultra USB Device", "WDC WD20EZRZ-00Z5HB0" }, OnUIThread(() => list.Items.Select(i => i.Title).OrderBy(t => t).ToList()));
			// The separator is a fullwidth vertical bar, not an ASCII '|'.
			Assert.Equal("Disks Bay 1, Bay 2 ｜ Backup (F:), Media (G:)", Item(list, "IXDEFEN Dual Drive Dock").Details);
			// "57.3 GB" follows ByteSize.ToString: the size is divided by 1024 while it is 1000 or
			// more, and a value between 10 and 100 is shown with one decimal.
			Assert.Equal("57.3 GB ｜ SANDISK (E:)", Item(list, "SanDisk Ultra USB Device").Details);
			Assert.Equal("Quicker removal", Item(list, "WDC WD20EZRZ-00Z5HB0").CurrentSetting);

			// The title "Disk 5" comes from the friendly name that NewDisk builds from the disk
			// number.
			_machine.Edit(root => root.Add(Machine.NewDisk(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT\0019E06B&0", 5, removableMedia: true, hotplug: false)));
			Machine.Eventually(() => OnUIThread(() => list.Items.Any(i => i.Title == "Disk 5" && i.CurrentSetting == "Better performance")));
			_machine.Remove(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT\0019E06B&0");
			Machine.Eventually(() => OnUIThread(() => list.Items.All(i => i.Title != "Disk 5")));

			DiskPerformanceSettingsService.SetValue(Machine.DiskInterface(Machine.UsbDisk), PerformanceSetting.BetterPerformance, "IXDEFEN Disk Performance Console", false);
			// The instance ID is sent lowercased, so the item is found only if matching ignores
			// case. The publish is not awaited, and Eventually covers that.
			_eventAggregator.PublishOnUIThreadAsync(new DiskPerformanceSettingChangedExternally(Machine.UsbDisk.ToLowerInvariant()));
			Machine.Eventually(() => Item(list, "SanDisk Ultra USB Device").CurrentSetting == "Better performance");

			// The item is taken before the change, so the check below proves this same view model
			// updates, not a replacement.
			var sata = Item(list, "WDC WD20EZRZ-00Z5HB0");
			DiskPerformanceSettingsService.SetValue(Machine.DiskInterface(Machine.SataDisk), PerformanceSetting.BetterPerformance, "IXDEFEN Disk Performance", false);
			_eventAggregator.PublishOnUIThreadAsync(new PerformanceSettingChanged(sata.StorageItem));
			Machine.Eventually(() => sata.CurrentSetting == "Better performance");
		}

		[Fact]
		public async Task TheMainWindowShowsNoDisksUntilASupportedDiskArrives()
		{
			// Removes every device whose disk number is above 0. The test expects the no-disks
			// view at start, so no supported disk may remain.
			_machine.Edit(root => root.Descendants("Device").Where(d => d.Element("Disk") != null && (int)d.Element("Disk").Attribute("Number") > 0).Remove());
			var list = StartList();
			var showIntroWindow = new ShowIntroWindowCommand(_windowManager);
			// Null settings are enough here, since this test never opens the wizard.
			var header = new HeaderViewModel(_windowManager, new AutomaticSettingsWizard.Factory(new AutomaticSettingsPage.Factory(null)), showIntroWindow);
			var main = new MainWindowViewModel(_eventAggregator, _items, list, header, showIntroWindow);

			await main.ActivateAsync();
			Assert.IsType<NoDisksViewModel>(main.ActiveItem);

			_machine.Edit(root => root.Add(Machine.NewDisk(@"USBSTOR\DISK&VEN_KINGSTON&PROD_DT\0019E06B&0", 5, removableMedia: true, hotplug: false)));
			// An arrival must replace the no-disks view with the list and activate the list.
			Machine.Eventually(() => OnUIThread(() => main.ActiveItem == list));
			Assert.True(list.IsActive);
		}

		[Fact]
		public async Task TheAutomaticSettingsPageSavesBothChoicesOnFinish()
		{
			// The key exists but is empty, so the stub's Read gives each property its type's
			// default value.
			Registry.LocalMachine.CreateSubKey(KeyName).Close();
			var settings = AutomaticPerformanceSettingsProvider.Get(new RegistrySettingsProvider());
			var wizard = (WizardWindowViewModel)new AutomaticSettingsWizard.Factory(new AutomaticSettingsPage.Factory(settings)).CreateViewModel();
			await wizard.ActivateAsync();
			var page = Assert.IsType<AutomaticSettingsPage>(wizard.CurrentPage);
			Assert.Equal(AutomaticSetting.Ask, page.FixedMediaSetting);

			page.FixedMediaSetting = AutomaticSetting.BetterPerformance;
			page.RemovableMediaSetting = AutomaticSetting.QuickerRemoval;
			// The stub's Save writes an enum as a string only when its property has AsString set;
			// otherwise it writes an int. The string asserts below therefore also check that
			// attribute.
			wizard.Finish();

			Assert.False(wizard.IsActive);
			using (var key = Registry.LocalMachine.OpenSubKey(KeyName))
			{
				Assert.Equal("BetterPerformance", key.GetValue("FixedMedia"));
				Assert.Equal("QuickerRemoval", key.GetValue("RemovableMedia"));
			}
		}
	}
}
