using System.Windows.Controls;

namespace MainApp.Modules.IntroWindow.Views
{
    /// <summary>
    /// Interaction logic for FeaturesView.xaml
    /// </summary>
    public partial class FeaturesView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; there is no logic in this code-behind.
        /// </summary>
        public FeaturesView()
        {
            InitializeComponent();
        }
    }
}
