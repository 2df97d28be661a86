/*
 * Control codes for reading and writing a disk's cache configuration, each built by CTL_CODE from
 * the disk device type, a function number, buffered transfer and the required access.
 */
namespace Core.Native
{
    using System;
    using IXDEFEN.NativeIO;
    using static IXDEFEN.NativeIO.FILE;
    using static IXDEFEN.NativeIO.FILE_DEVICE;
    using static IXDEFEN.NativeIO.METHOD;

    internal static class IOCTL_DISK
    {
        public static readonly Int32 GET_CACHE_INFORMATION = Ioctl.CTL_CODE(FILE_DEVICE_DISK, 0x35, METHOD_BUFFERED, FILE_READ_ACCESS);
        /// <summary>
        /// The SET codes require read and write access, so the device handle must be opened for
        /// both; the GET codes need only read access.
        /// </summary>
        public static readonly Int32 SET_CACHE_INFORMATION = Ioctl.CTL_CODE(FILE_DEVICE_DISK, 0x36, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);
        public static readonly Int32 GET_CACHE_SETTING = Ioctl.CTL_CODE(FILE_DEVICE_DISK, 0x38, METHOD_BUFFERED, FILE_READ_ACCESS);
        public static readonly Int32 SET_CACHE_SETTING = Ioctl.CTL_CODE(FILE_DEVICE_DISK, 0x39, METHOD_BUFFERED, FILE_READ_ACCESS | FILE_WRITE_ACCESS);
    }
}
