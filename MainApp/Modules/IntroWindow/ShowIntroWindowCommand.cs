/*
 * Opens the introduction dialog and can always run. Each Execute builds three new pages in display
 * order and passes them with a title to a new intro window model. The window manager then shows
 * that model as a dialog.
 */
using Caliburn.Micro;
using IntroWindow.ViewModels;
using MainApp.Modules.IntroWindow.ViewModels;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Wizards;

namespace MainApp.Modules.IntroWindow
{
    [Singleton(typeof(ShowIntroWindowCommand))]
    class ShowIntroWindowCommand : CommandBase
    {
        private readonly IWindowManager _windowManager;

        public ShowIntroWindowCommand(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var pages = new IPage[]
            {
                new PerformanceViewModel(),
                new FeaturesViewModel(),
                new ComputerAffinityViewModel()
            };

            var viewModel = new IntroWindowViewModel(@"IXDEFEN Disk Performance", pages);

            // The returned task is not awaited, so Execute returns without waiting on it.
            _windowManager.ShowDialogAsync(viewModel);
        }
    }
}
