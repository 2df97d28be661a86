using System.Windows.Controls;

namespace MainApp.Modules.IntroWindow.Views
{
    /// <summary>
    /// Interaction logic for PerformanceView.xaml
    /// </summary>
    public partial class PerformanceView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; there is no logic in this code-behind.
        /// </summary>
        public PerformanceView()
        {
            InitializeComponent();
        }
    }
}
