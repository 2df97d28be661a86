/*
 * Message carrying the slot whose device changed, relayed from the storage item provider.
 */
using IXDEFEN.DaldeNor;
using StorageItems;

namespace MainApp.Messages
{
    class StorageItemSlotDeviceChanged
    {
        public StorageItemSlotDeviceChanged(ISlot slot)
        {
            Slot = slot;
        }

        public ISlot Slot { get; }
    }
}
