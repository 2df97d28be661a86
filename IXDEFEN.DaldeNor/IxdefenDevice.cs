/*
 * Represents one recognized device from the catalog: a set of root nodes that share a physical
 * location, plus named slots whose occupants are found from the slot definitions. Further nodes
 * join either as another root at the same location or as a slot's current device. They leave
 * through TryRemoveDevice, whose result lets the collection decide when the whole device has
 * departed. The root list is guarded by its own lock, and RootDevices hands out copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXDEFEN.Devices;
using IXDEFEN.Core;

namespace IXDEFEN.DaldeNor
{
    internal class IxdefenDevice : IIxdefenDevice
    {
        private readonly XElement _deviceElement;

        private readonly List<IDevice> _rootDevices;

        private readonly Slot[] _slots;

        private readonly object _lock = new object();

        public IxdefenDevice(IxdefenDeviceProvider ixdefenDeviceProvider, XElement deviceElement, IDevice initialRootDevice)
        {
            IxdefenDeviceProvider = ixdefenDeviceProvider;
            _deviceElement = deviceElement;
            // The recognizing node becomes the first root before slots are built, so that each
            // slot's search can already reach it.
            _rootDevices = new List<IDevice> { initialRootDevice };

            Name = deviceElement.Attribute("Name").Value;
            // Without a Slots element the device has no slots; each Slot looks for its occupant as
            // soon as it is constructed.
            _slots = (deviceElement.Element("Slots")?.Elements("Slot") ?? new XElement[0]).Select(
                portElement => new Slot(portElement, this)).ToArray();
        }

        public string Name { get; }

        public IEnumerable<IDevice> RootDevices
        {
            get { lock (_lock) return _rootDevices.ToList(); }
        }

        public IEnumerable<ISlot> Slots => _slots;

        internal IxdefenDeviceProvider IxdefenDeviceProvider { get; }

        public override string ToString() => Name;

        internal bool TryRemoveDevice(IDevice device)
        {
            lock (_lock)
            {
                // Roots are checked before slots, and only the first holder found is changed.
                if (_rootDevices.Remove(device))
                    return true;

                if (_slots.Any(s => s.TryRemoveDevice(device)))
                    return true;
            }

            return false;
        }

        internal bool TryClaimDevice(IDevice device)
        {
            lock (_lock)
            {
                if (TryClaimAsRootDevice(device))
                    return true;

                if (_slots.Any(s => s.TryClaimDevice(device)))
                    return true;
            }

            return false;
        }

        private bool TryClaimAsRootDevice(IDevice device)
        {
            // Only USB hub and USB device nodes can become extra roots.
            var rootClasses = new Guid[]
            {
                DeviceClasses.GUID_DEVCLASS_USB,
                DeviceClasses.GUID_DEVCLASS_USBDEVICE,
            };

            if (!rootClasses.Contains(device.Class?.ClassGuid ?? Guid.Empty))
                return false;

            // Nodes are grouped by the raw bytes of their physical-location property. For example,
            // a root whose bytes are 01 02 accepts a new USB node with 01 02 and refuses one with
            // 01 03.
            if (!device.Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_PhysicalDeviceLocation, out byte[] bytes))
                return false;

            foreach (var rootDevice in _rootDevices)
            {
                if (rootClasses.Contains(rootDevice.Class?.ClassGuid ?? Guid.Empty) &&
                    rootDevice.Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_PhysicalDeviceLocation,
                    out byte[] rootBytes) &&
                    bytes != null && rootBytes != null && bytes.SequenceEqual(rootBytes))
                {
                    _rootDevices.Add(device);
                    return true;
                }
            }

            return false;
        }

        internal bool IsClaimed(IDevice device)
        {
            // Counts only roots and current slot occupants; nodes visited during recognition are
            // not treated as claimed.
            if (_rootDevices.Contains(device))
                return true;

            if (_slots.Any(s => device.Equals(s.CurrentDevice)))
                return true;

            return false;
        }

        public string IconUri
        {
            get
            {
                // Builds a WPF pack URI into this assembly's icon resources from the Icon
                // attribute; without that attribute the device has no icon.
                if (_deviceElement.Attribute("Icon")?.Value is string iconName)
                    return "pack://application:,,,/IXDEFEN.DaldeNor;component/" +
                        "Resources/DeviceDefinitions/Icons/" + iconName;

                return null;
            }
        }
    }
}
