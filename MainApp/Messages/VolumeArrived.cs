/*
 * Message for an arrived volume, relayed from the storage provider's event.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
    class VolumeArrived
    {
        public VolumeArrived(IVolume volume)
        {
            Volume = volume;
        }

        public IVolume Volume { get; }
    }
}
