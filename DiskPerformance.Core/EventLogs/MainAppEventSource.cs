/*
 * Event log source name and event IDs for the main app, numbered like SharedEventID.
 */
namespace EventLogs
{
    using System;

    internal static class MainAppEventSource
    {
        public const String Name = "IXDEFEN Disk Performance";

        public enum EventID
        {
            Undefined,
            DiskSettingChangeSucceeded,
            DiskSettingChangeFailed,
        }
    }
}
