/*
 * Builds the automatic-settings wizard. The outer class has a private constructor and only holds
 * Factory, which is marked PerRequest and takes the settings page factory through its constructor.
 */
using Caliburn.Micro;
using MainApp.Modules.AutomaticSettings.ViewModels;
using IXDEFEN.RocketApp;
using IXDEFEN.Wizards.ViewModels;

namespace MainApp.Modules.AutomaticSettings
{
    class AutomaticSettingsWizard
    {
        private AutomaticSettingsWizard() { }

        [PerRequest(typeof(Factory))]
        public class Factory
        {
            private readonly SettingsPageViewModel.Factory _settingsPageFactory;

            public Factory(SettingsPageViewModel.Factory settingsPageFactory)
            {
                _settingsPageFactory = settingsPageFactory;
            }

            /// <summary>
            /// Each call returns a new wizard window whose only page is a new settings page, so no
            /// page state carries over between calls.
            /// </summary>
            public Screen CreateViewModel()
            {
                return new WizardWindowViewModel
                {
                    Pages =
                    {
                        _settingsPageFactory.CreateViewModel()
                    }
                };
            }
        }
    }
}
