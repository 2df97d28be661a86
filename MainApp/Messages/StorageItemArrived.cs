/*
 * Message for an arrived storage item, relayed from the storage item provider's event.
 */
using StorageItems;

namespace MainApp.Messages
{
    class StorageItemArrived
    {
        public StorageItemArrived(IStorageItem storageItem)
        {
            StorageItem = storageItem;
        }

        public IStorageItem StorageItem { get; }
    }
}
