/*
 * Code-behind for the header user control; it only loads the XAML content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using MainApp.ViewModels;
using IXDEFEN.Dialogs;

namespace MainApp.Views
{
    /// <summary>
    /// Interaction logic for HeaderView.xaml
    /// </summary>
    public partial class HeaderView : UserControl
    {
        public HeaderView()
        {
            InitializeComponent();
        }
    }
}
