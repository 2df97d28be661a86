/*
 * Message for a departed volume, relayed from the storage provider's event.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
    class VolumeDeparted
    {
        public VolumeDeparted(IVolume volume)
        {
            Volume = volume;
        }

        public IVolume Volume { get; }
    }
}
