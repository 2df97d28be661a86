/*
 * Three intro window pages, shown in this order by the intro command, whose Initialize methods
 * leave the page context untouched.
 */
using IXDEFEN.Wizards;

namespace MainApp.Modules.IntroWindow.ViewModels
{
    class PerformanceViewModel : IPage
    {
        public void Initialize(IPageContext context)
        {
        }
    }

    class FeaturesViewModel : IPage
    {
        public void Initialize(IPageContext context)
        {
        }
    }

    class ComputerAffinityViewModel : IPage
    {
        public void Initialize(IPageContext context)
        {
            // do nothing
        }
    }
}
