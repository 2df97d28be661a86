/*
 * Runs a small wizard that shows a storage item's current performance setting, lets the user
 * choose one, applies it and reports failure. Factory builds the window with the settings page as
 * its only initial page. That page reads the current setting on a worker thread when it is
 * activated. Its Finish button opens the progress page with the chosen setting instead of
 * finishing. The progress page applies the setting in this process when it has admin rights, and
 * otherwise by running a console executable. Back on the UI thread it then either publishes
 * PerformanceSettingChanged and closes the window, or opens the error page.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core;
using IXDEFEN;
using IXDEFEN.Wizards;
using StorageItems;
using Caliburn.Micro;
using IXDEFEN.Wizards.ViewModels;
using PerformanceSettingsUI.Messages;
using PerformanceSettingsUI.Library;

namespace PerformanceSettingsUI.ViewModels
{
	/// <summary>
	/// Has only a private constructor, so it serves purely as the container for Factory.
	/// </summary>
	public class ManualSettingWizard
	{
		private ManualSettingWizard() { }

		public class Factory
		{
			public Factory( IEventAggregator eventAggregator)
			{
				_eventAggregator = eventAggregator;
			}

			/// <summary>
			/// Each call builds a new window. The progress and error pages are reached only through
			/// NavigateTo calls made by the pages themselves.
			/// </summary>
			public Screen CreateViewModel( IStorageItem storageItem)
			{
				var viewModel = new WizardWindowViewModel { Title = "IXDEFEN Disk Performance"};
				viewModel.Pages.Add( new SettingsPageViewModel( _eventAggregator, viewModel, storageItem));
				return viewModel;
			}

			private readonly IEventAggregator _eventAggregator;
		}
	}

	/// <summary>
	/// Shows the exception message. Back and Finish are hidden, and the other navigation elements
	/// stay as they were.
	/// </summary>
	internal class ErrorPageViewModel: IPage
	{
		public ErrorPageViewModel( IStorageItem storageItem, Exception exception)
		{
			Title = string.Format( "Couldn't update settings for {0}", storageItem.FriendlyName);
			Message = exception.Message;
		}

		public string Title { get; }
		public string Message { get; }

		public void Initialize( IPageContext context)
		{
			context.Navigator.Elements.Back.State = NavigationElementState.Invisible;
			context.Navigator.Elements.Finish.State = NavigationElementState.Invisible;
		}
	}

	internal class ProgressPageViewModel: PropertyChangedBase, IPage
	{
		public ProgressPageViewModel( IEventAggregator eventAggregator, WizardWindowViewModel wizard, IStorageItem storageItem, PerformanceSetting performanceSetting)
		{
			_eventAggregator = eventAggregator;
			_wizard = wizard;
			_storageItem = storageItem;
			_performanceSetting = performanceSetting;
		}

		public string Title { get { return  string.Format( "Updating settings for {0}", _storageItem.FriendlyName); } }

		public Uri IconUri { get { return _storageItem.IconUri; } }

		/// <summary>
		/// Nothing starts here. The work waits for the Activated event, and _context is stored
		/// first because the continuation navigates through it.
		/// </summary>
		public void Initialize( IPageContext context)
		{
			_context = context;

			context.Navigator.Elements.Back.State = NavigationElementState.Invisible;
			context.Navigator.Elements.Finish.State = NavigationElementState.Invisible;
			context.Navigator.Elements.Cancel.State = NavigationElementState.Visible;
			
			context.Activated += OnActivated;
		}

		private void OnActivated( object sender, EventArgs args)
		{
			// Runs on the thread pool, so the per-disk calls and the wait for the child process do
			// not block the UI.
			Task.Run( () =>
			          {
				          if ( SecurityHelper.DoesCurrentUserHaveAdminPrivileges)
				          {
					          foreach ( var disk in _storageItem.Disks)
					          {
						          DiskPerformanceSettingsService.SetValue( disk.DeviceInterface, _performanceSetting, EventLogs.MainAppEventSource.Name, false);
					          }
				          }
				          else
				          {
					          // Without admin rights the change is handed to the console
					          // executable in the application's base directory.
					          var modulePath = Path.Combine( path1: AppDomain.CurrentDomain.BaseDirectory, path2: "IXDEFEN Disk Performance Console.exe");
					          var ids = _storageItem.Disks.Select( inst => inst.DeviceInterface.Device.InstanceID)
					                                .ToList();
					          // Quotes each ID so it stays one argument. For example, IDs A and B
					          // become "A" "B" on the command line.
					          var arguments = string.Join( separator: " ", values: ids.Select( id => "\"" + id + "\""));
					          var info = new ProcessStartInfo
					                     {
						                     FileName = modulePath,
											 Arguments  = string.Format( "set {0} {1}", _performanceSetting, arguments),
						                     CreateNoWindow = true,
						                     WindowStyle = ProcessWindowStyle.Hidden
					                     };

					          // Blocks the worker until the child exits. A nonzero exit code
					          // becomes an exception, so the continuation sees a Faulted task and
					          // shows the error page.
					          using ( var process = Process.Start( info))
					          {
						          process.WaitForExit();
						          if ( process.ExitCode != 0)
							          throw new InvalidOperationException( string.Format( "{0} exited with code {1}.", Path.GetFileName( modulePath), process.ExitCode));
					          }
				          }
			          }).ContinueWith( task =>
			                           {
				                           // The continuation is not bound to the UI thread, so
				                           // all UI changes are marshalled through OnUIThread.
				                           OnUIThread( () =>
				                                       {
					                                       if ( task.Status == TaskStatus.RanToCompletion)
					                                       {
						                                       // The change is published before the window closes,
						                                       // so subscribers hear about the storage item even
						                                       // though the wizard is going away.
						                                       _eventAggregator.PublishOnUIThreadAsync( new PerformanceSettingChanged( _storageItem));

						                                       _wizard.TryCloseAsync();
					                                       }
					                                       else 
					                                       if ( task.Status == TaskStatus.Faulted)
					                                       {
							                                       // task.Exception is the AggregateException wrapping
							                                       // what the worker threw. The error page shows the
							                                       // message of whatever Unwrap returns.
							                                       _context.Navigator.NavigateTo( new ErrorPageViewModel( _storageItem, task.Exception.Unwrap()));
					                                       }
				                                       });
			                           });
		}

		private readonly IEventAggregator _eventAggregator;
		private readonly WizardWindowViewModel _wizard;
		private readonly IStorageItem _storageItem;
		private readonly PerformanceSetting _performanceSetting;

		private IPageContext _context;
	}

	internal class SettingsPageViewModel: PropertyChangedBase, IPage
	{
		public SettingsPageViewModel( IEventAggregator eventAggregator, WizardWindowViewModel wizard, IStorageItem storageItem)
		{
			_eventAggregator = eventAggregator;
			_wizard = wizard;
			_storageItem = storageItem;

			// Placeholder titles stay on screen until UpdateProperties replaces them after
			// activation.
			Title =  _storageItem.FriendlyName;
			BetterPerformanceTitle = "Better performance";
			QuickerRemovalTitle = "Quicker removal";
		}

		public Uri IconUri { get { return _storageItem.IconUri; } }

		public bool IsBetterPerformanceChecked
		{
			get { return _isBetterPerformanceChecked; }
			set
			{
				// Set returns true only when the value really changed, so the Finish state is
				// recomputed only then. Checking one box does not clear the other.
				if ( Set( ref _isBetterPerformanceChecked, value, "IsBetterPerformanceChecked"))
					UpdateFinishButton();
			}
		}

		public bool IsQuickerRemovalChecked
		{
			get { return _isQuickerRemovalChecked; }
			set
			{
				if ( Set( ref _isQuickerRemovalChecked, value, "IsQuickerRemovalChecked"))
						UpdateFinishButton();
			}
		}

		private void UpdateFinishButton()
		{
			// Finish is Enabled when either box is checked, and otherwise falls back to Visible
			// rather than Enabled.
			_context.Navigator.Elements.Finish.State = IsBetterPerformanceChecked || IsQuickerRemovalChecked ? NavigationElementState.Enabled : NavigationElementState.Visible;
		}

		public string Title { get { return _title; } private set{Set( ref _title, value, "Title");} }

		public string BetterPerformanceTitle { get { return _betterPerformanceTitle; } private set{Set( ref _betterPerformanceTitle, value, "BetterPerformanceTitle");} }

		public string QuickerRemovalTitle { get { return _quickerRemovalTitle; } private set{Set( ref _quickerRemovalTitle, value, "QuickerRemovalTitle");} }

		public void Initialize( IPageContext context)
		{
			_context = context;

			// _context must be assigned first because UpdateFinishButton reads it. The explicit
			// Visible below then overrides its result, which is the same while both flags are
			// still false.
			UpdateFinishButton();
			context.Navigator.Elements.Finish.Text = "OK";
			context.Navigator.Elements.Finish.State = NavigationElementState.Visible;
			// Finish is intercepted here rather than completing the wizard.
			context.Navigator.Elements.Finish.Invoking += OnFinishInvoking;
			context.Activated += OnActivated;
		}

		private void OnActivated( object sender, EventArgs args)
		{
			// IsBusy is cleared in the continuation whether the read succeeded or faulted.
			_wizard.IsBusy = true;

			Task.Run( () => UpdateProperties()).ContinueWith( t =>
			                                               {
				                                               _wizard.IsBusy = false;
				                                               if ( t.Status == TaskStatus.Faulted)
					                                               OnUIThread( () => _context.Navigator.NavigateTo( new ErrorPageViewModel( _storageItem, t.Exception.Unwrap())));
			                                               });
		}

		/// <summary>
		/// Runs on a worker thread. An unexpected setting value throws, which faults the task and
		/// sends OnActivated's continuation to the error page.
		/// </summary>
		private void UpdateProperties()
		{
			var currentSetting = _storageItem.GetPerformanceSetting();
			switch ( currentSetting)
			{
				case PerformanceSetting.BetterPerformance:
					Title = string.Format( "{0} is configured for better performance", _storageItem.FriendlyName);
					BetterPerformanceTitle = "Keep better performance";
					QuickerRemovalTitle = "Change to quicker removal";
					break;

				case PerformanceSetting.QuickerRemoval:
					Title = string.Format( "{0} is configured for quicker removal", _storageItem.FriendlyName);
					BetterPerformanceTitle = "Change to better performance";
					QuickerRemovalTitle = "Keep quicker removal";
					break;

				// Undefined means the disks disagree. Both titles then offer a change, neither box
				// is checked, and Finish stays unenabled until the user picks one.
				case PerformanceSetting.Undefined:
					Title = string.Format( "{0} is configured with multiple performance settings", _storageItem.FriendlyName);
					BetterPerformanceTitle = "Change to better performance";
					QuickerRemovalTitle = "Change to quicker removal";
					break;

				default:
					throw new InvalidOperationException();
			}

			// Pre-checks the box for the current setting. Its setter refreshes Finish, which
			// therefore becomes Enabled.
			if ( currentSetting == PerformanceSetting.QuickerRemoval)
			{
				IsQuickerRemovalChecked = true;
			}
			else
			if ( currentSetting == PerformanceSetting.BetterPerformance)
			{
				IsBetterPerformanceChecked = true;
			}
		}

		private void OnFinishInvoking( object sender, CancelEventArgs args)
		{
			// Cancelling stops the default Finish handling so the progress page can take over.
			args.Cancel = true;

			// BetterPerformance wins when both boxes are checked. Otherwise the choice is
			// QuickerRemoval, including the case where only QuickerRemoval is checked.
			_context.Navigator.NavigateTo( new ProgressPageViewModel( _eventAggregator, _wizard, _storageItem, IsBetterPerformanceChecked ? PerformanceSetting.BetterPerformance : PerformanceSetting.QuickerRemoval));
		}

		private readonly IEventAggregator _eventAggregator;
		private readonly WizardWindowViewModel _wizard;
		private readonly IStorageItem _storageItem;

		private IPageContext _context;
		private bool _isBetterPerformanceChecked;
		private bool _isQuickerRemovalChecked;
		private string _title;
		private string _betterPerformanceTitle;
		private string _quickerRemovalTitle;
	}
}
