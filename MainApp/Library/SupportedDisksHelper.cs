/*
 * Decides whether a disk can be offered: a related volume holding system resources rules it out,
 * otherwise the device interface check decides.
 */
using System.Linq;
using Core;
using IXDEFEN.Devices.Storage;

namespace MainApp.Library
{
    static class SupportedDisksHelper
    {
        public static bool IsDiskSupported(IDisk disk)
        {
            if (disk.RelatedVolumes.Any(v => v.ContainsSystemResources))
                return false;

            return SupportedDeviceHelper.IsDiskDeviceSupported(disk.DeviceInterface);
        }
    }
}
