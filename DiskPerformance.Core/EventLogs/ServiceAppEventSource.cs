/*
 * Event log source name and event IDs for the service app; the IDs have the same values as
 * SharedEventID.
 */
namespace EventLogs
{
    using System;

    internal static class ServiceAppEventSource
    {
        public const String Name = "IXDEFEN Disk Performance Service";

        public enum EventID
        {
            Undefined,
            DiskSettingChangeSucceeded,
            DiskSettingChangeFailed,
        }
    }
}
