/*
 * Reads the automatic performance settings from a fixed key under HKEY_LOCAL_MACHINE, and returns
 * null when that key does not exist.
 */
namespace Core
{
    using System;
    using Microsoft.Win32;
    using IXDEFEN.Settings;

    public static class AutomaticPerformanceSettingsProvider
    {
        public static IAutomaticPerformanceSettings Get(RegistrySettingsProvider registrySettingsProvider)
        {
            const String keyName = @"SOFTWARE\IXDEFEN\Disk Performance\CurrentVersion\Settings\AutomaticPerformance";

            var key = Registry.LocalMachine.OpenSubKey(keyName);

            if (key == null)
            {
                return null;
            }

            // The key opened above only serves as an existence check and is disposed here; the
            // settings provider reads the same path itself.
            using (key)
            {
                return registrySettingsProvider.Get<IAutomaticPerformanceSettings>(Registry.LocalMachine, keyName);
            }
        }
    }
}
