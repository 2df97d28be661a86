using System.Windows;
using System.Windows.Controls;

namespace MainApp.Views
{
    /// <summary>
    /// Interaction logic for StorageItemListView.xaml
    /// </summary>
    public partial class StorageListView : UserControl
    {
        public StorageListView()
        {
            // Builds the element tree from the XAML before the control is used.
            InitializeComponent();
        }
    }
}
