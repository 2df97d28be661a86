/*
 * Reports whether the current Windows identity is in the built-in Administrators role, disposing
 * the identity after each check.
 */
using System.Security.Principal;

namespace PerformanceSettingsUI.Library
{
	internal static class SecurityHelper
	{
		public static bool DoesCurrentUserHaveAdminPrivileges
		{
			get
			{
				using ( var windowsIdentity = WindowsIdentity.GetCurrent())
				{
					var windowsPrincipal = new WindowsPrincipal( windowsIdentity);
					return windowsPrincipal.IsInRole( WindowsBuiltInRole.Administrator);
				}
			}
		}
	}
}
