using System;
using System.Linq;

namespace ConsoleApp
{
    class Program
    {
        /// <summary>
        /// Main entry point of the app.
        /// </summary>
        /// <param name="args">The command-line parameters.</param>
        static void Main(string[] args)
        {
            // Any unhandled exception, including the ArgumentExceptions thrown below for bad
            // arguments, prints its message and exits with its HResult as the exit code.
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                Exception ex = (Exception)e.ExceptionObject;
                Console.WriteLine("Error: " + ex.Message);
                Environment.Exit(ex.HResult);
            };

            // No arguments, or a lone "/?", shows usage and exits with code 0.
            if (args.Length == 0 || (args.Length == 1 && args[0] == "/?"))
            {
                ShowUsage();
                return;
            }

            if (args.Length < 3)
            {
                ShowUsage();
                throw new ArgumentException();
            }

            // The verb is compared case-insensitively.
            if (args[0].ToLower() != "set")
            {
                ShowUsage();
                throw new ArgumentException();
            }

            // Enum.TryParse is case-sensitive here and also accepts Undefined and numeric strings;
            // SetValue rejects those.
            if (!Enum.TryParse(
                    args[1],
                    out Core.PerformanceSetting setting))
            {
                ShowUsage();
                throw new ArgumentException();
            }

            using (IXDEFEN.Devices.IDeviceProvider provider =
                    new IXDEFEN.Devices.LocalDeviceProvider())
            {
                // Every argument after the setting is a device instance ID. IDs that are not
                // found, or that have no disk interface, are skipped without a message.
                foreach (string currentDeviceInstanceId in
                            args.Skip(2))
                {
                    if (provider.Devices.TryGet(currentDeviceInstanceId,
                            out IXDEFEN.Devices.IDevice device)
                        &&
                        device.TryGetInterface(
                            IXDEFEN.Devices.DeviceInterfaceClasses
                                .GUID_DEVINTERFACE_DISK,
                            out IXDEFEN.Devices.IDeviceInterface deviceInterface))
                    {
                        // false makes this a manual request. It is stored as the manual setting,
                        // so later automatic requests for this disk are ignored.
                        Core.DiskPerformanceSettingsService.SetValue(
                            deviceInterface,
                            setting,
                            EventLogs.ConsoleAppEventSource.Name,
                            false);
                    }
                }
            }
        }

        /// <summary>
        /// Displays the command-line usage of the process.
        /// </summary>
        static void ShowUsage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("DiskPerformance.Console set "
                + "<BetterPerformance|QuickerRemoval> "
                + "<device instance ID> "
                + "[...]");
        }
    }
}
