// Stand-in for the maker's IntroWindow library: the intro window, a wizard that pages through its pages
// (Next, then Finish on the last) and is shown through the wizard's view.
using System.Collections.Generic;
using IXDEFEN.Wizards;
using IXDEFEN.Wizards.ViewModels;

namespace IntroWindow.ViewModels
{
	public class IntroWindowViewModel : WizardWindowViewModel
	{
		public IntroWindowViewModel(string title, IEnumerable<IPage> pages)
		{
			Title = title;
			Pages.AddRange(pages);
		}
	}
}
