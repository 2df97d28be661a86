/*
 * Carries the enclosure slot whose device changed within an existing enclosure item.
 */
using IXDEFEN.DaldeNor;
using System;

namespace StorageItems
{
    public class StorageItemSlotEventArgs : EventArgs
    {
        public StorageItemSlotEventArgs(ISlot slot)
        {
            Slot = slot;
        }

        public ISlot Slot { get; }
    }

}
