/*
 * Message for a changed volume, relayed from the storage provider's event.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
    class VolumeChanged
    {
        public VolumeChanged(IVolume volume)
        {
            Volume = volume;
        }

        public IVolume Volume { get; }
    }
}
