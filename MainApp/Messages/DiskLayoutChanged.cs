/*
 * Message carrying a disk whose layout changed, published by the storage messages service.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
    class DiskLayoutChanged
    {
        public DiskLayoutChanged(IDisk disk)
        {
            Disk = disk;
        }

        public IDisk Disk { get; }
    }
}
