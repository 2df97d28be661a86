/*
 * Message for a volume whose mount points changed, relayed from the storage provider.
 */
using IXDEFEN.Devices.Storage;

namespace MainApp.Messages
{
    class VolumeMountPointsChanged
    {
        public VolumeMountPointsChanged(IVolume volume)
        {
            Volume = volume;
        }

        public IVolume Volume { get; }
    }
}
