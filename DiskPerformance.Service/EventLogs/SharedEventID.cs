/*
 * Event log IDs numbered 0 to 3 in declaration order.
 */
namespace EventLogs
{
	internal enum SharedEventID
	{
		Undefined = 0,
		DiskSettingChangeSucceeded,
		DiskSettingChangeFailed,
		AutomaticDiskSettingIgnored
	}
}
