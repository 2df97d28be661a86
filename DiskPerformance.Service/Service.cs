using System.ServiceProcess;
using ServiceApp.Services;

namespace ServiceApp
{
	internal class Service : ServiceBase
	{
		private BackgroundServices _backgroundServices;

		public Service()
		{
			ServiceName = "IXDEFEN Disk Performance Service";
		}

		protected override void OnStart(string[] args)
		{
			_backgroundServices = new BackgroundServices();
			_backgroundServices.Start();
		}

		protected override void OnStop()
		{
			// The null check covers OnStop without a successful OnStart. Clearing the field lets a
			// later OnStart create a new instance.
			_backgroundServices?.Dispose();
			_backgroundServices = null;
		}
	}
}
