/*
 * Tracks which node currently fills one named slot of a recognized device, using the slot's single
 * XML child to search below the device's roots. The occupant is looked up on construction, looked
 * up again whenever a new node is offered, and cleared when that node leaves. Each change is
 * reported through the provider's SlotDeviceChanged event.
 */
using IXDEFEN.Devices;
using System;
using System.Linq;
using System.Xml.Linq;

namespace IXDEFEN.DaldeNor
{
    internal class Slot : ISlot
    {
        private readonly XElement _slotElement;
        private readonly IxdefenDevice _container;

        public Slot(XElement slotElement, IxdefenDevice container)
        {
            _slotElement = slotElement;
            _container = container;

            // Name is null when the attribute is missing.
            Name = slotElement.Attribute("Name")?.Value;

            this.CurrentDevice = TryFindCurrentDevice();
        }

        public string Name { get; }

        public IIxdefenDevice Container => _container;

        public IDevice CurrentDevice { get; private set; }

        private IDevice TryFindCurrentDevice()
        {
            // Find the XML element of the device we might find in currently
            // contained in the slot if any.
            var deviceElement = _slotElement.Elements().Single();

            // Iterate over the root devices of the container.
            // Collect the first one matching the XML.
            return _container.RootDevices.Select(rootDevice =>
            {
                // Try recognizing it
                return DeviceRecognizer.TryFind(rootDevice, deviceElement);
            }).Where(memberDevice => memberDevice != null).FirstOrDefault();
        }

        internal bool TryRemoveDevice(IDevice device)
        {
            // The slot is cleared and a notice raised only when the node leaving is the current
            // occupant.
            if (device.Equals(this.CurrentDevice))
            {
                this.CurrentDevice = null;
                _container.IxdefenDeviceProvider.InvokeSlotDeviceChanged(this);
                return true;
            }

            return false;
        }

        internal bool TryClaimDevice(IDevice device)
        {
            // The search runs again from the roots, so the offered node is accepted only if it is
            // the node the slot definition now finds.
            var newCurrentDevice = TryFindCurrentDevice();
            if (device.Equals(newCurrentDevice))
            {
                this.CurrentDevice = newCurrentDevice;
                _container.IxdefenDeviceProvider.InvokeSlotDeviceChanged(this);
                return true;
            }

            return false;
        }
    }
}
