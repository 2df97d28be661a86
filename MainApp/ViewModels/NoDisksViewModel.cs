/*
 * A Screen with no state or logic beyond its base class.
 */
using Caliburn.Micro;

namespace MainApp.ViewModels
{
    class NoDisksViewModel : Screen
    {
        public NoDisksViewModel()
        {

        }
    }
}
