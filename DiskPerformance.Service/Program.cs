using System.ServiceProcess;
using ServiceApp.Services;

namespace ServiceApp
{
	internal static class Program
	{
		/// <summary>
		/// ServiceBase.Run blocks until the service stops, so Main returns only then.
		/// </summary>
		static void Main() =>
			// run the service (an instance)
			ServiceBase.Run(new ServiceBase[] { new Service() });
	}
}
