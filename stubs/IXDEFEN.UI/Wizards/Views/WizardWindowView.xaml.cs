using System.Windows.Controls;

namespace IXDEFEN.Wizards.Views
{
	public partial class WizardWindowView : UserControl
	{
		public WizardWindowView()
		{
			InitializeComponent();
		}
	}
}
