// Stand-in for the maker's IXDEFEN.RocketApp library: commands for views.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;

namespace IXDEFEN.RocketApp.Commands
{
	public abstract class CommandBase : ICommand
	{
		public event EventHandler CanExecuteChanged;

		public abstract bool CanExecute(object parameter);

		public abstract void Execute(object parameter);
	}

	public class DelegateCommand : CommandBase
	{
		private readonly Action _execute;

		public DelegateCommand(Action execute)
		{
			_execute = execute;
		}

		public override bool CanExecute(object parameter) => true;

		public override void Execute(object parameter) => _execute();
	}

	/// <summary>Starts the named program from the main program's folder.</summary>
	public class StartProcessCommand : CommandBase
	{
		private readonly string _fileName;

		public StartProcessCommand(string fileName)
		{
			_fileName = fileName;
		}

		public override bool CanExecute(object parameter) => true;

		public override void Execute(object parameter) => Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _fileName + ".exe"));
	}
}
