/*
 * Reports whether the caller runs on the application dispatcher's thread.
 */
using System.Windows;

namespace MainApp.Library
{
    static class ThreadHelper
    {
        public static bool IsOnUIThread => Application.Current.Dispatcher.CheckAccess();
    }
}
