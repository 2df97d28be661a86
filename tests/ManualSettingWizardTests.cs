/*
 * Drives the manual-setting wizard end to end against the test Machine. Each test opens the wizard
 * for the USB disk through Open, changes the settings page's choice and calls Finish, then polls
 * with Machine.Eventually for the outcome, which arrives after Finish returns. The class
 * subscribes itself to the shared EventAggregator, so HandleAsync records the
 * PerformanceSettingChanged message in _published, which the success test waits for. xUnit builds
 * a new instance per test, and Dispose releases that test's Machine.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core;
using IXDEFEN.Wizards;
using IXDEFEN.Wizards.ViewModels;
using PerformanceSettingsUI.Messages;
using PerformanceSettingsUI.ViewModels;
using StorageItems;
using Xunit;

namespace DiskPerformance.Tests
{
	public class ManualSettingWizardTests : IDisposable, IHandle<PerformanceSettingChanged>
	{
		private readonly Machine _machine = new Machine();
		private readonly EventAggregator _eventAggregator = new EventAggregator();
		/// <summary>
		/// Stays null until HandleAsync runs. Only the first test subscribes, so in the error test
		/// it is never set.
		/// </summary>
		private PerformanceSettingChanged _published;

		public void Dispose() => _machine.Dispose();

		Task IHandle<PerformanceSettingChanged>.HandleAsync(PerformanceSettingChanged message, CancellationToken cancellationToken)
		{
			_published = message;
			return Task.CompletedTask;
		}

		/// <summary>The wizard for the sample's USB disk, activated as the window manager does, its settings page loaded.</summary>
		private (IStorageItem Item, WizardWindowViewModel Wizard, SettingsPageViewModel Page) Open()
		{
			var item = _machine.StartStorageItems().StorageItems.Single(i => i.FriendlyName == "SanDisk Ultra USB Device");
			var wizard = (WizardWindowViewModel)new ManualSettingWizard.Factory(_eventAggregator).CreateViewModel(item);
			// The test method is synchronous, so activation is blocked on. The wizard may still be
			// busy when that returns, so IsBusy is polled before CurrentPage is read.
			wizard.ActivateAsync().GetAwaiter().GetResult();
			Machine.Eventually(() => !wizard.IsBusy);
			// IsType both asserts the first page's type and returns it already cast.
			return (item, wizard, Assert.IsType<SettingsPageViewModel>(wizard.CurrentPage));
		}

		[Fact]
		public void TheChosenSettingIsAppliedAndPublishedAndTheWizardCloses()
		{
			// Subscribing before Open and Finish lets the message published after the setting is
			// applied reach HandleAsync.
			_eventAggregator.SubscribeOnUIThread(this);
			var (item, wizard, page) = Open();

			Assert.Equal("SanDisk Ultra USB Device is configured for quicker removal", page.Title);
			Assert.Equal("Change to better performance", page.BetterPerformanceTitle);
			Assert.True(page.IsQuickerRemovalChecked);
			Assert.Equal("OK", wizard.Navigator.Elements.Finish.Text);
			Assert.Equal(NavigationElementState.Enabled, wizard.Navigator.Elements.Finish.State);

			page.IsQuickerRemovalChecked = false;
			page.IsBetterPerformanceChecked = true;
			wizard.Finish();

			// Finish moves to the progress page at once. Applying the setting and closing the
			// wizard happen afterwards, hence the polls below.
			Assert.IsType<ProgressPageViewModel>(wizard.CurrentPage);
			Machine.Eventually(() => !wizard.IsActive);
			// BetterPerformance shows in the Machine's state as the disk no longer being hotplug.
			Assert.False(_machine.IsHotplug(Machine.UsbDisk));
			Assert.Equal(PerformanceSetting.BetterPerformance, item.GetPerformanceSetting());
			Machine.Eventually(() => _published != null);
			Assert.Same(item, _published.StorageItem);
		}

		[Fact]
		public void ADiskThatCannotBeSetLandsOnTheErrorPage()
		{
			var (item, wizard, page) = Open();
			// Disk number 2 is removed from the Machine after the page has loaded. Applying the
			// setting then cannot find the device, and the wizard goes to its error page instead
			// of closing.
			_machine.Edit(root => root.Descendants("Disk").Single(d => (int)d.Attribute("Number") == 2).Remove());

			page.IsBetterPerformanceChecked = true;
			wizard.Finish();

			Machine.Eventually(() => wizard.CurrentPage is ErrorPageViewModel);
			var error = (ErrorPageViewModel)wizard.CurrentPage;
			Assert.Equal("Couldn't update settings for SanDisk Ultra USB Device", error.Title);
			Assert.StartsWith("The system cannot find the device", error.Message);
			// On failure the Finish button is hidden and the wizard stays active.
			Assert.False(wizard.Navigator.Elements.Finish.IsVisible);
			Assert.True(wizard.IsActive);
		}
	}
}
