/*
 * Names three event log sources, each with the same three event IDs, plus a shared ID set that
 * adds an ignored-automatic-setting value. The event log service matches records by these source
 * names and the shared IDs.
 */
namespace EventLogs
{
    internal static class MainAppEventSource
    {
        public const string Name = "IXDEFEN Disk Performance";

        public enum EventID
        {
            Undefined = 0x0,
            DiskSettingChangeSucceeded = 1,
            DiskSettingChangeFailed = 2,
        }
    }

    internal static class ConsoleAppEventSource
    {
        public const string Name = "IXDEFEN Disk Performance Console";

        public enum EventID
        {
            Undefined = 0x0,
            DiskSettingChangeSucceeded = 1,
            DiskSettingChangeFailed = 2,
        }
    }

    internal static class ServiceAppEventSource
    {
        public const string Name = "IXDEFEN Disk Performance Service";

        public enum EventID
        {
            Undefined = 0x0,
            DiskSettingChangeSucceeded = 1,
            DiskSettingChangeFailed = 2,
        }
    }

    /// <summary>
    /// The first three values equal each source's own EventID values, so a record's numeric ID can
    /// be read against this set whichever source wrote it.
    /// </summary>
    internal enum SharedEventID
    {
        Undefined = 0x0,
        DiskSettingChangeSucceeded = 1,
        DiskSettingChangeFailed = 2,
        AutomaticDiskSettingIgnored = 3,
    }
}
