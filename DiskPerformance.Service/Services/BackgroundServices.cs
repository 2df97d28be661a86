/*
 * Owns a local device provider, a disk interface events source created from it, and the automatic
 * settings service subscribed to that source. Start starts the provider, then the events source;
 * Dispose releases them in reverse creation order.
 */
using IXDEFEN.Core;
using IXDEFEN.Devices;

namespace ServiceApp.Services
{
	internal class BackgroundServices : Disposable, IStartable
    {
		private readonly IDeviceProvider _deviceProvider = null;
		private readonly IDeviceInterfaceEventsSource _diskInterfaceEvents = null;
		private readonly AutomaticSettingsService _automaticSettingsService = null;

		#region Constructors and Destructor

		/// <summary>
		/// Subscription happens here, before Start can run.
		/// </summary>
		public BackgroundServices()
		{
			_deviceProvider = new LocalDeviceProvider();
			_diskInterfaceEvents = _deviceProvider.CreateDeviceInterfaceEventsSource(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK);
			_automaticSettingsService = new AutomaticSettingsService(_diskInterfaceEvents);
		}

		#endregion

		#region Methods

		public void Start()
		{
			_deviceProvider.Start();
			_diskInterfaceEvents.Start();
		}

		protected override void Dispose(bool disposing)
		{
			_automaticSettingsService?.Dispose();
			_diskInterfaceEvents?.Dispose();
			_deviceProvider?.Dispose();
		}

		#endregion
	}
}
