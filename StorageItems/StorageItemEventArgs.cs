/*
 * Carries the storage item that arrived or departed; only this assembly can create instances.
 */
using System;

namespace StorageItems
{
    public class StorageItemEventArgs : EventArgs
    {
        internal StorageItemEventArgs(IStorageItem storageItem)
        {
            StorageItem = storageItem;
        }

        public IStorageItem StorageItem { get; private set; }
    }
}
