/*
 * Event log source name and event IDs for the console app; the three IDs have the same values as
 * SharedEventID.
 */
namespace EventLogs
{
    using System;

    internal static class ConsoleAppEventSource
    {
        public const String Name = "IXDEFEN Disk Performance Console";

        public enum EventID
        {
            Undefined,
            DiskSettingChangeSucceeded,
            DiskSettingChangeFailed,
        }
    }
}
