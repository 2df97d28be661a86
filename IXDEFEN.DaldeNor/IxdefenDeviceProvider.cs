/*
 * Public entry point that turns raw system device events into arrivals, departures and slot
 * changes of recognized devices. The constructor loads the definitions catalog and creates the
 * collection. Start subscribes to node start and removal events, starts the event source and then
 * scans the nodes already present. Started nodes go to the collection's TryProcessDevice and
 * removed ones to UnprocessDevice, and the collection and slots call back into the Invoke methods,
 * which raise the public events. Dispose disposes the event source before clearing the collection
 * and releasing the catalog.
 */
using Microsoft.Win32.SafeHandles;
using IXDEFEN.Core;
using IXDEFEN.Devices;
using System;
using System.Runtime.CompilerServices;

namespace IXDEFEN.DaldeNor
{
    /// <summary>
    /// An event that fires whenever an USB device is plugged in(physically).
    /// </summary>
    public class IxdefenDeviceEventArgs : EventArgs
    {
        internal IxdefenDeviceEventArgs(IIxdefenDevice device)
        {
            this.Device = device;
        }

        public IIxdefenDevice Device { get; }
    }

    /// <summary>
    /// An event that fires whenever a slot device changes.
    /// </summary>
    public class SlotEventArgs : EventArgs
    {
        internal SlotEventArgs(ISlot slot)
        {
            this.Slot = slot;
        }

        public ISlot Slot { get; }
    }

    public class IxdefenDeviceProvider : Disposable, IIxdefenDeviceProvider
    {
        private readonly IDeviceProvider _deviceProvider;
        private readonly DaldeNorCollection _devicesCollection;

        private IDeviceEventsSource _deviceEventsSource;

        public IxdefenDeviceProvider(IDeviceProvider deviceProvider)
        {
            this.DeviceDefinitions = new DeviceDefinitions();
            _deviceProvider = deviceProvider;
            _devicesCollection = new DaldeNorCollection(this, _deviceProvider);
        }

        internal DeviceDefinitions DeviceDefinitions { get; }

        public IDaldeNorCollection Devices => _devicesCollection;

        public event EventHandler<SlotEventArgs> SlotDeviceChanged;

        public event EventHandler<IxdefenDeviceEventArgs> DeviceArrived;

        public event EventHandler<IxdefenDeviceEventArgs> DeviceDeparted;

        protected override void Dispose(bool disposing)
        {
            _deviceEventsSource?.Dispose();
            _devicesCollection?.Dispose();
            this.DeviceDefinitions?.Dispose();
        }

        public void Start()
        {
            _deviceEventsSource = _deviceProvider.CreateDeviceEventsSource();
            _deviceEventsSource.DeviceStarted -= DeviceEventsSource_DeviceStarted;
            _deviceEventsSource.DeviceStarted += DeviceEventsSource_DeviceStarted;
            _deviceEventsSource.DeviceRemoved -= DeviceEventsSource_DeviceRemoved;
            _deviceEventsSource.DeviceRemoved += DeviceEventsSource_DeviceRemoved;
            // The source is started before the initial scan, so nodes that start during the scan
            // are still handled; a node seen by both paths is ignored the second time by the
            // collection's claim checks.
            _deviceEventsSource.Start();

            _devicesCollection.PopulateAll();
        }

        private void DeviceInterfaceEventsSource_DeviceInterfaceArrived(object sender, DeviceInterfaceEventArgs e)
        {
            _devicesCollection.TryProcessDevice(e.DeviceInterface.Device);
        }

        private void DeviceEventsSource_DeviceStarted(object sender,
            DeviceEventArgs e)
        {
            _devicesCollection.TryProcessDevice(e.Device);
        }

        private void DeviceEventsSource_DeviceRemoved(object sender,
            DeviceEventArgs e)
        {
            _devicesCollection.UnprocessDevice(e.Device);
        }

        internal void InvokeDeviceDeparted(IIxdefenDevice device)
        {
            // Exceptions from handlers are caught and discarded, so a failing subscriber cannot
            // break device processing; handlers run on the calling thread while the collection's
            // lock is held.
            try
            {
                DeviceDeparted?.Invoke(this, new IxdefenDeviceEventArgs(device));
            }
            catch
            {
            }
        }

        internal void InvokeDeviceArrived(IxdefenDevice ixdefenDevice)
        {
            try
            {
                DeviceArrived?.Invoke(this, new IxdefenDeviceEventArgs(ixdefenDevice));
            }
            catch
            {
            }
        }

        internal void InvokeSlotDeviceChanged(Slot slot)
        {
            try
            {
                SlotDeviceChanged?.Invoke(this, new SlotEventArgs(slot));
            }
            catch
            {
            }
        }

        /// <summary>
        /// True when the node or any of its ancestors belongs to a recognized device. The check can
        /// itself recognize new devices and raise DeviceArrived.
        /// </summary>
        public bool IsClaimedByIxdefenDevice(IDevice device)
        {
            return _devicesCollection.IsClaimedByIxdefenDevice(device);
        }
    }
}
