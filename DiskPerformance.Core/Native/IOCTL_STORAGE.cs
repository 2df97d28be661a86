/*
 * Control codes for querying and changing a storage device's hotplug information.
 */
namespace Core.Native
{
    using System;
    using IXDEFEN.NativeIO;
    using static IXDEFEN.NativeIO.FILE;
    using static IXDEFEN.NativeIO.FILE_DEVICE;
    using static IXDEFEN.NativeIO.METHOD;

    internal static class IOCTL_STORAGE
    {
        /// <summary>
        /// Querying works with any access rights, while setting requires read and write access on
        /// the handle.
        /// </summary>
        public static readonly Int32 GET_HOTPLUG_INFO = Ioctl.CTL_CODE(FILE_DEVICE_MASS_STORAGE, 0x0305, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static readonly Int32 SET_HOTPLUG_INFO = Ioctl.CTL_CODE(FILE_DEVICE_MASS_STORAGE, 0x0306, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);
    }
}
