/*
 * Header view model that exposes an injected command to show the intro window. Its method opens
 * the automatic settings wizard as a dialog, with a view model built fresh from the factory on
 * each call. Marked per request, so each resolve creates a new instance.
 */
using PerformanceSettingsUI.ViewModels;
using IXDEFEN.RocketApp;
using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Dialogs.ViewModels;
using MainApp.Modules.AutomaticSettings;
using MainApp.Modules.IntroWindow;
using Caliburn.Micro;

namespace MainApp.ViewModels
{
    [IXDEFEN.RocketApp.PerRequest]
    class HeaderViewModel
    {
        private readonly IWindowManager _windowManager;
        private readonly AutomaticSettingsWizard.Factory _automaticSettingsFactory;

        public HeaderViewModel( IWindowManager windowManager, AutomaticSettingsWizard.Factory automaticSettingsFactory, ShowIntroWindowCommand showIntroWindow )
        {
            _windowManager = windowManager;
            _automaticSettingsFactory = automaticSettingsFactory;
            ShowIntroWindow = showIntroWindow;
        }

        public System.Windows.Input.ICommand ShowIntroWindow { get; }

        public void ChangeAutomaticSettings()
        {
            _windowManager.ShowDialogAsync(_automaticSettingsFactory.CreateViewModel());
        }
    }
}
