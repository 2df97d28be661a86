namespace EventLogs
{
	// https://stackoverflow.com/questions/3978434/naming-a-c-sharp-assembly-and-namespace-that-contain-a-hyphen/20530087#20530087
	internal static class ServiceAppEventSource                       // This creates an alias for the name.
	{
		public const string Name = "IXDEFEN Disk Performance Service";    // Optional, but keeps our code elsewhere 
																	  // consistent when we need to refer to it.
																	  // If required, this can be pulled from reflection.
		public enum EventID
		{
			/// <summary>
			/// Numbered implicitly 0, 1, 2 like SharedEventID; adding a member before these would
			/// shift every later value.
			/// </summary>
			Undefined = 0,
			DiskSettingChangeSucceeded,
			DiskSettingChangeFailed
		}
	}
}
