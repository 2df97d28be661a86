/*
 * Event IDs common to the apps; AutomaticDiskSettingIgnored, value 3, appears only here.
 */
namespace EventLogs
{
    internal enum SharedEventID
    {
        Undefined,
        DiskSettingChangeSucceeded,
        DiskSettingChangeFailed,
        AutomaticDiskSettingIgnored
    }
}
