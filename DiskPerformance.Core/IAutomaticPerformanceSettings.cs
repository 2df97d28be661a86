/*
 * Settings for automatic handling, with separate choices for fixed and removable media, each
 * stored as the enum member's name.
 */
namespace Core
{
    using System.ComponentModel;
    using IXDEFEN.Settings;

    public interface IAutomaticPerformanceSettings : ISettings, INotifyPropertyChanged, INotifyPropertyChanging
    {
        [Setting(AsString = true)]
        AutomaticSetting FixedMedia { get; set; }

        [Setting(AsString = true)]
        AutomaticSetting RemovableMedia { get; set; }
    }
}
