/*
 * Edits the fixed and removable media automatic settings as one wizard page. The constructor
 * copies both values into bindable properties, and edits change only those copies. SaveChanges
 * writes them back and calls Save once the wizard's Finish element is invoked. Instances come only
 * from the nested Factory, because the constructor is private.
 */
using Caliburn.Micro;
using Core;
using IXDEFEN.RocketApp;
using IXDEFEN.Wizards;

namespace MainApp.Modules.AutomaticSettings.ViewModels
{
    class SettingsPageViewModel : PropertyChangedBase, IPage
    {
        private readonly IAutomaticPerformanceSettings _settings;
    
        private SettingsPageViewModel(IAutomaticPerformanceSettings settings)
        {
            _settings = settings;

            // The copies are taken once, here, so later changes to the settings object do not show
            // up on this page.
            FixedMediaSetting = _settings.FixedMedia;
            RemovableMediaSetting = _settings.RemovableMedia;
        }

        public void Initialize(IPageContext context)
        {
            context.Navigator.Elements.Finish.Text = @"OK";
            // Saving is tied to Finish alone; closing the wizard any other way leaves the settings
            // object unchanged.
            context.Navigator.Elements.Finish.Invoked += (sender, e) => SaveChanges();
        }

        public AutomaticSetting FixedMediaSetting { get; set; }

        public AutomaticSetting RemovableMediaSetting { get; set; }

        public void SaveChanges()
        {
            _settings.FixedMedia = FixedMediaSetting;
            _settings.RemovableMedia = RemovableMediaSetting;

            _settings.Save();
        }

        [PerRequest(typeof(Factory))]
        public class Factory
        {
            private readonly IAutomaticPerformanceSettings _settings;

            public Factory(IAutomaticPerformanceSettings settings)
            {
                _settings = settings;
            }

            public SettingsPageViewModel CreateViewModel()
            {
                return new SettingsPageViewModel(_settings);
            }
        }
    }
}
