/*
 * Managed mirror of the Windows DISK_CACHE_INFORMATION structure exchanged through the get and set
 * cache information disk IOCTLs, together with its prefetch union and retention priority enum.
 */
namespace Core.Native
{
    using System;
    using System.Runtime.InteropServices;

    internal struct DISK_CACHE_INFORMATION
    {
        /// <summary>
        /// Each native BOOLEAN is one byte, so I1 marshalling is needed; the default four-byte
        /// Boolean would shift every later field.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public Boolean ParametersSavable;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean ReadCacheEnabled;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean WriteCacheEnabled;

        public DISK_CACHE_RETENTION_PRIORITY ReadRetentionPriority;

        public DISK_CACHE_RETENTION_PRIORITY WriteRetentionPriority;

        public UInt16 DisablePrefetchTransferLength;

        [MarshalAs(UnmanagedType.I1)]
        public Boolean PrefetchScalar;

        /// <summary>
        /// PrefetchScalar selects the union member: ScalarPrefetch when true, BlockPrefetch when
        /// false.
        /// </summary>
        public DISK_CACHE_INFORMATION_PREFETCH Prefetch;
    }

    /// <summary>
    /// Both members at offset zero overlay each other like a C union, so the struct is six bytes,
    /// the size of the larger member.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct DISK_CACHE_INFORMATION_PREFETCH
    {
        [FieldOffset(0)]
        public DISK_CACHE_INFORMATION_PREFETCH_SCALAR ScalarPrefetch;

        [FieldOffset(0)]
        public DISK_CACHE_INFORMATION_PREFETCH_BLOCK BlockPrefetch;
    }

    internal struct DISK_CACHE_INFORMATION_PREFETCH_BLOCK
    {
        public UInt16 Minimum;
        public UInt16 Maximum;
    }

    internal struct DISK_CACHE_INFORMATION_PREFETCH_SCALAR
    {
        public UInt16 Minimum;
        public UInt16 Maximum;
        public UInt16 MaximumBlocks;
    }

    internal enum DISK_CACHE_RETENTION_PRIORITY
    {
        EqualPriority,
        KeepPrefetchedData,
        KeepReadData
    }
}
