/*
 * Message for a departed storage item, relayed from the storage item provider's event.
 */
using StorageItems;

namespace MainApp.Messages
{
    class StorageItemDeparted
    {
        public StorageItemDeparted(IStorageItem storageItem)
        {
            StorageItem = storageItem;
        }

        public IStorageItem StorageItem { get; }
    }
}
