using System.Windows.Controls;

namespace MainApp.Views
{
    /// <summary>
    /// Interaction logic for NoDisksView.xaml
    /// </summary>
    public partial class NoDisksView : UserControl
    {
        public NoDisksView()
        {
            // Loads the XAML layout; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
