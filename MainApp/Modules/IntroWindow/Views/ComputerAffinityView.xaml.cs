using System.Windows.Controls;

namespace MainApp.Modules.IntroWindow.Views
{
    /// <summary>
    /// Interaction logic for ComputerAffinityView.xaml
    /// </summary>
    public partial class ComputerAffinityView : UserControl
    {
        /// <summary>
        /// Only loads the XAML markup; there is no logic in this code-behind.
        /// </summary>
        public ComputerAffinityView()
        {
            InitializeComponent();
        }
    }
}
