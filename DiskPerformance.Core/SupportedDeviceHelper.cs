/*
 * Decides whether a device interface is a disk the app handles. It must be in the disk interface
 * class. It must not be a device that both expects no removal and lacks the Removable capability.
 * None of its hardware IDs may mention SoftRAID or ApplRAID.
 */
namespace Core
{
    using System;
    using System.Linq;
    using IXDEFEN.Devices;

    public static class SupportedDeviceHelper
    {
        public static Boolean IsDiskDeviceSupported(IDeviceInterface diskInterface)
        {
            // A null Class makes the comparison unequal, so such interfaces are rejected.
            if (diskInterface.Class?.ClassGuid != DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK)
            {
                return false;
            }

            DeviceRemovalPolicy deviceRemovalPolicy;
            // A missing property counts as false for both flags, so a device reporting neither
            // property passes this check.
            var isNotSurpriseRemovable = diskInterface.Device.Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_RemovalPolicy, out deviceRemovalPolicy) && deviceRemovalPolicy == DeviceRemovalPolicy.ExpectNoRemoval;

            DeviceCapabilities deviceCapabilities;
            var isRemovable = diskInterface.Device.Properties.TryGetValue(PropertyKeys.DEVPKEY_Device_Capabilities, out deviceCapabilities) && deviceCapabilities.HasFlag(DeviceCapabilities.Removable);

            if (isNotSurpriseRemovable && !isRemovable)
            {
                return false;
            }

            // The substring match is case-sensitive, and a single matching hardware ID rejects the
            // device.
            if (diskInterface.Device.HardwareIDs.Any(id => id.Contains("SoftRAID") || id.Contains("ApplRAID")))
            {
                return false;
            }

            return true;
        }
    }
}
