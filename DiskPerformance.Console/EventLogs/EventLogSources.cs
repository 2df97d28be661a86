namespace EventLogs
{
    static class ConsoleAppEventSource
    {
        /// <summary>
        /// Name of the event log source the console writes under. Each app has its own name, so
        /// their entries can be told apart even though they share event IDs.
        /// </summary>
        public const string Name = "IXDEFEN Disk Performance Console";
        /// <summary>
        /// Each value is taken from SharedEventID, so an event keeps the same numeric ID under
        /// every source. A source lists only the shared IDs it exposes.
        /// </summary>
        public enum EventID
        {
            Undefined                           = SharedEventID.Undefined                          ,
            DiskSettingChangeSucceeded          = SharedEventID.DiskSettingChangeSucceeded         ,
            DiskSettingChangeFailed             = SharedEventID.DiskSettingChangeFailed            ,
        }
    }

    static class MainAppEventSource
    {
        public const string Name = "IXDEFEN Disk Performance";
        /// <summary>
        /// Like the console enum, keep these values tied to SharedEventID rather than to literal
        /// numbers.
        /// </summary>
        public enum EventID
        {
            Undefined                           = SharedEventID.Undefined                          ,
            DiskSettingChangeSucceeded          = SharedEventID.DiskSettingChangeSucceeded         ,
            DiskSettingChangeFailed             = SharedEventID.DiskSettingChangeFailed            ,
        }
    }

    static class ServiceAppEventSource
    {
        public const string Name = "IXDEFEN Disk Performance Service";
        public enum EventID
        {
            Undefined                           = SharedEventID.Undefined                          ,
            DiskSettingChangeSucceeded          = SharedEventID.DiskSettingChangeSucceeded         ,
            DiskSettingChangeFailed             = SharedEventID.DiskSettingChangeFailed            ,
        }
    }

    /// <summary>
    /// Collection of event IDs shared across all event log sources,
    /// even if they are not used by all.
    /// </summary>

    enum SharedEventID
    {
        /// <summary>
        /// No event.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// An event was triggered by the disk setting change.
        /// </summary>
        DiskSettingChangeSucceeded,

        /// <summary>
        /// An event was triggered by a failure to change
        /// the disk settings.
        /// </summary>
        DiskSettingChangeFailed,

        /// <summary>
        /// An event was triggered by an disk setting change
        /// that is being ignored due to an explicit user change
        /// occurring within a predefined time frame.
        /// </summary>
        AutomaticDiskSettingIgnored,
    }
}
