/*
 * Managed layout of the hotplug information exchanged through the IOCTL_STORAGE codes.
 */
namespace Core.Native
{
    using System;
    using System.Runtime.InteropServices;

    internal struct STORAGE_HOTPLUG_INFO
    {
        /// <summary>
        /// Size holds the structure's byte count; the four flags are one-byte BOOLEANs, hence I1
        /// marshalling.
        /// </summary>
        public UInt32 Size;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean MediaRemovable;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean MediaHotplug;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean DeviceHotplug;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean WriteCacheEnableOverride;
    }
}
