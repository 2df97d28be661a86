using System.Windows.Controls;

namespace MainApp.Modules.AutomaticSettings.Views
{
    /// <summary>
    /// Interaction logic for SettingsPageView.xaml
    /// </summary>
    public partial class SettingsPageView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; there is no logic in this code-behind.
        /// </summary>
        public SettingsPageView()
        {
            InitializeComponent();
        }
    }
}
