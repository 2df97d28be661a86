/*
 * Keeps the set of recognized composite devices built from system device-tree nodes, and routes
 * each node that arrives or leaves either to an existing composite or to recognition of a new one.
 * PopulateAll walks the current members of the watched setup classes. TryProcessDevice handles one
 * node: existing composites may claim it first, and otherwise DeviceRecognizer tries to build a
 * new IxdefenDevice. UnprocessDevice drops a node and retires its composite once no root nodes
 * remain. One lock guards the list, and arrival and departure notices go out through the owning
 * provider while that lock is held.
 */
using IXDEFEN.Core;
using IXDEFEN.Devices;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.DaldeNor
{
    internal class DaldeNorCollection : Disposable, IDaldeNorCollection, IEnumerable<IIxdefenDevice>
    {
        /// <summary>
        /// Only nodes in one of these six setup classes take part: TryProcessDevice rejects the
        /// others up front, and PopulateAll enumerates exactly these classes.
        /// </summary>
        private static readonly Guid[] _deviceClassGuidsOfInterest = new Guid[]
        {
            DeviceClasses.GUID_DEVCLASS_DISKDRIVE,
            DeviceClasses.GUID_DEVCLASS_HDC,
            DeviceClasses.GUID_DEVCLASS_SCSIADAPTER,
            DeviceClasses.GUID_DEVCLASS_SYSTEM,
            DeviceClasses.GUID_DEVCLASS_USB, // Root hubs
            DeviceClasses.GUID_DEVCLASS_USBDEVICE,
        };

        private readonly IxdefenDeviceProvider _ixdefenDeviceProvider;
        private readonly IDeviceProvider _deviceProvider;

        private readonly object _lock = new object();
        /// <summary>
        /// Composites currently recognized; every access in this class happens under _lock.
        /// </summary>
        private readonly List<IxdefenDevice> _daldeNor = new List<IxdefenDevice>();

        public DaldeNorCollection(IxdefenDeviceProvider ixdefenDeviceProvider, IDeviceProvider deviceProvider)
        {
            _ixdefenDeviceProvider = ixdefenDeviceProvider;
            _deviceProvider = deviceProvider;
        }

        /// <summary>
        /// Clears the list without raising any departure events.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _daldeNor.Clear();
        }

        internal void PopulateAll()
        {
            // Classes the provider does not know are skipped silently, and nodes that are already
            // claimed are not added twice, because each member goes through TryProcessDevice.
            foreach (var deviceClassGuid in _deviceClassGuidsOfInterest)
            {
                if (_deviceProvider.DeviceClasses.TryGet(deviceClassGuid, out IDeviceClass deviceClass))
                    foreach (var device in _deviceProvider.Devices.GetMembersOfClass(deviceClass))
                        TryProcessDevice(device);
            }
        }

        internal void UnprocessDevice(IDevice device)
        {
            try
            {
                lock (_lock)
                {
                    // Where is lazy and FirstOrDefault stops at the first composite whose
                    // TryRemoveDevice returns true, so a node is removed from at most one
                    // composite.
                    var removedIxdefenDevice = _daldeNor.Where(o => o.TryRemoveDevice(device)).FirstOrDefault();
                    // A composite that only lost a slot occupant, or that still has other root
                    // nodes, stays in the list; only losing its last root makes it depart.
                    if (removedIxdefenDevice != null && !removedIxdefenDevice.RootDevices.Any())
                    {
                        _daldeNor.Remove(removedIxdefenDevice);
                        _ixdefenDeviceProvider.InvokeDeviceDeparted(removedIxdefenDevice);
                    }
                }
            }
            catch
            {
            }
        }

        internal bool TryProcessDevice(IDevice device)
        {
            try
            {
                lock (_lock)
                {
                    // A node with no class compares as Guid.Empty, which is not in the list, so it
                    // is rejected.
                    if (!_deviceClassGuidsOfInterest.Contains(device.Class?.ClassGuid ?? Guid.Empty))
                        return false;

                    // Returning false for an owned node means a repeated start event neither
                    // duplicates it nor raises a second arrival.
                    if (_daldeNor.Any(o => o.IsClaimed(device)))
                        return false;

                    // Any stops at the first composite that accepts the node, either as an extra
                    // root or as a slot occupant.
                    if (_daldeNor.Any(o => o.TryClaimDevice(device)))
                        return true;

                    IxdefenDevice ixdefenDevice;
                    if (TryRecognizeNewIxdefenDevice(device, out ixdefenDevice))
                    {
                        _daldeNor.Add(ixdefenDevice);
                        _ixdefenDeviceProvider.InvokeDeviceArrived(ixdefenDevice);
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        private bool TryRecognizeNewIxdefenDevice(IDevice device, out IxdefenDevice ixdefenDevice)
        {
            return DeviceRecognizer.TryRecognize(_ixdefenDeviceProvider, device, out ixdefenDevice);
        }

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();

        public IEnumerator<IIxdefenDevice> GetEnumerator()
        {
            // The caller gets an enumerator over a copy taken under the lock, so it can iterate
            // while devices arrive or depart.
            lock (_lock)
                return _daldeNor.ToList().GetEnumerator();
        }

        internal bool IsClaimedByIxdefenDevice(IDevice device)
        {
            lock (_lock)
            {
                // Walks up from the node through its parents. If a composite's root is the node's
                // grandparent, the first two passes fail and the third returns true.
                while (device != null)
                {
                    // TryProcessDevice takes the same lock again; a C# lock is re-entrant on one
                    // thread, so this does not block.
                    if (TryProcessDevice(device))
                        return true;

                    if (_daldeNor.Any(d => d.IsClaimed(device)))
                        return true;

                    device = device.Parent;
                }
            }
            return false;
        }
    }
}
