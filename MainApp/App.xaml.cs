/*
 * Starts the application through a Bootstrapper that allows only one running instance, guarded by
 * a mutex. It registers the device, storage and settings services in the container and names the
 * assemblies that hold view models. It then starts the background services and shows
 * MainWindowViewModel as the root view. Each background service is named by a key registered in
 * the container call, so the two lists must stay in step.
 */
using System.Security.Principal;
using System.Windows;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Devices.Storage.PhysicalDisks;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Settings;
using IXDEFEN.Wizards.ViewModels;
using PerformanceSettingsUI.ViewModels;
using StorageItems;

namespace MainApp
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
        protected override void OnStartup( StartupEventArgs e )
		{
			base.OnStartup( e );

			new Bootstrapper(this, e).ConfigureSingletonApp(SingletonAppScope.Mutex)
				.ConfigureContainer( container =>
				{
					// Singletons share one instance across all storage items.
					// IAutomaticPerformanceSettings is built by a delegate that resolves
					// RegistrySettingsProvider through IoC when it runs, so that registration must
					// stay. The wizard factory is per request, so each caller gets a new one.
					container
						// Global devices accross storage items.
						.AddSingleton<IDeviceProvider, LocalDeviceProvider>()
						.AddSingleton<IStorageProvider, StorageProvider>()
						.AddSingleton<IXDEFEN.DaldeNor.IIxdefenDeviceProvider, IXDEFEN.DaldeNor.IxdefenDeviceProvider>()

						// Global aspects of storage items like disk arrangements.
						.AddSingleton<StorageItemProvider>()

						// Settings dependencies
						.AddSingleton<RegistrySettingsProvider>()
						.AddSingleton<Core.IAutomaticPerformanceSettings>( () => Core.AutomaticPerformanceSettingsProvider.Get( Caliburn.Micro.IoC.Get<RegistrySettingsProvider>() ) )

						.AddPerRequest<ManualSettingWizard.Factory>()
						;

				} )
				.ConfigureMvvmAssemblies( assemblies =>
				{
					assemblies
						.Add( typeof( ManualSettingWizard ).Assembly )
						.Add( typeof( WizardWindowViewModel ).Assembly )
						.Add( typeof( IntroWindow.ViewModels.IntroWindowViewModel).Assembly )
						;
				} )
				.ConfigureBackgroundServices( services =>
				{
					// StorageItemProvider appears both here and as a container singleton; the
					// device and storage providers are listed by the interfaces registered above.
					services
						// Global background services.
						.Add<IDeviceProvider>()
						.Add<IStorageProvider>()
						.Add<IXDEFEN.DaldeNor.IIxdefenDeviceProvider>()

						// Storage Item background services.
						.Add<Services.StorageMessagesService>()
						.Add<StorageItemProvider>()
						.Add<Services.EventLogService>()
						;
				} )
				.StartWithRootView<ViewModels.MainWindowViewModel>()
				;
		}
    }
}
