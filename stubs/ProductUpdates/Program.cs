// Stand-in for the maker's updater, "IXDEFEN Product Updates". The maker's asks its update server for a newer
// version of the product that started it; that server cannot be reached from here, so this one names the
// product (the program beside it) and says so.
using System;
using System.IO;
using System.Reflection;

namespace IXDEFEN.ProductUpdates
{
	internal static class Program
	{
		private static int Main()
		{
			var product = AssemblyName.GetAssemblyName(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IXDEFEN Disk Performance.exe"));
			Console.WriteLine($"Checking for updates of {product.Name} {product.Version}.");
			Console.WriteLine("No update server is reachable from here.");
			return 0;
		}
	}
}
