using System.Windows.Controls;

namespace PerformanceSettingsUI.Views
{
	public partial class SettingsPageView : UserControl
	{
		/// <summary>
		/// Loads the XAML layout; named elements exist only after this call.
		/// </summary>
		public SettingsPageView()
		{
			InitializeComponent();
		}
	}
}
