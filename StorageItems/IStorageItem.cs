/*
 * Describes one storage item by its display name, icon URI, performance setting, and the disks and
 * slots it groups.
 */
using Core;
using IXDEFEN.Devices.Storage;
using IXDEFEN.DaldeNor;
using System.Collections.Generic;

namespace StorageItems
{
    public interface IStorageItem
    {
        string FriendlyName { get; }
        PerformanceSetting GetPerformanceSetting();
        IEnumerable<IDisk> Disks { get; }
        IEnumerable<ISlot> Slots { get; }
        System.Uri IconUri { get; }
    }
}
