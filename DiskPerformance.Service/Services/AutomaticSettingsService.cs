/*
 * Applies the automatic performance setting read from the registry to each arriving disk
 * interface. Each arrival runs a background task that reads the settings through a registry
 * provider, picks the removable or fixed media setting by the device's RemovableMedia capability,
 * and applies it when it is BetterPerformance or QuickerRemoval.
 */
using Core;
using EventLogs;
using IXDEFEN.Core;
using IXDEFEN.Devices;
using IXDEFEN.Settings;
using System.Threading.Tasks;

namespace ServiceApp.Services
{
	internal class AutomaticSettingsService : Disposable
	{
		public AutomaticSettingsService(IDeviceInterfaceEventsSource diskInterfaceEvents)
		{
			diskInterfaceEvents.DeviceInterfaceArrived += (sender, e) =>
			{
				OnDiskInterfaceArrived(e.DeviceInterface);
			};
		}

		/// <summary>
		/// Holds nothing to release.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
		}

		private void OnDiskInterfaceArrived(IDeviceInterface deviceInterface)
		{
			// Call within a separate thread to return as quickly as possible (ensures that the device interface events source will not be 
			// blocked if another device interface is arrived).
			Task.Run(() =>
			{
				// A new provider for each arrival, disposed once the setting is applied.
				using (var registrySettingsProvider = new RegistrySettingsProvider())
				{
					var settings = AutomaticPerformanceSettingsProvider.Get(registrySettingsProvider);
					var capabilities = deviceInterface.Device.Properties.GetValue<DeviceCapabilities>(PropertyKeys.DEVPKEY_Device_Capabilities);
					var setting = capabilities.HasFlag(DeviceCapabilities.RemovableMedia) ? settings.RemovableMedia : settings.FixedMedia;

					// Any other setting value leaves the disk as it is.
					if ((setting == AutomaticSetting.BetterPerformance) ||
						(setting == AutomaticSetting.QuickerRemoval))
					{
						var performance = setting == AutomaticSetting.BetterPerformance ? PerformanceSetting.BetterPerformance : PerformanceSetting.QuickerRemoval;
						DiskPerformanceSettingsService.SetValue(deviceInterface, performance, ServiceAppEventSource.Name, true);
					}
				}
			});
		}
	}
}
