/*
 * Declares the event log source names for the main, console and service apps, each with an EventID
 * enum, plus a shared EventID enum whose values the per-app enums mirror by number.
 */
namespace EventLogs
{
	#region MainApp

	internal static class MainAppEventSource
	{
		public const string Name = "IXDEFEN Disk Performance";

		public enum EventID
		{
			/// <summary>
			/// Anchoring to SharedEventID.Undefined (0) makes the next members 1 and 2, the same
			/// numbers they have in SharedEventID, so reordering either enum breaks the match.
			/// </summary>
			Undefined = SharedEventID.Undefined,
			DiskSettingChangeSucceeded,
			DiskSettingChangeFailed
		}
	}

	#endregion

	#region ConsoleApp

	internal static class ConsoleAppEventSource
	{
		public const string Name = "IXDEFEN Disk Performance Console";

		public enum EventID
		{
			Undefined = SharedEventID.Undefined,
			DiskSettingChangeSucceeded,
			DiskSettingChangeFailed
		}
	}

	#endregion

	#region ServiceApp

	internal static class ServiceAppEventSource
	{
		public const string Name = "IXDEFEN Disk Performance Service";

		public enum EventID
		{
			Undefined = SharedEventID.Undefined,
			DiskSettingChangeSucceeded,
			DiskSettingChangeFailed
		}
	}

	#endregion

	internal enum SharedEventID
	{
		Undefined,
		DiskSettingChangeSucceeded,
		DiskSettingChangeFailed,
		AutomaticDiskSettingIgnored
	}
}
