/*
 * Application class whose constructor is private and whose exit handling only passes through to
 * the base Application.
 */
using System.Windows;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private App()
        {

        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }
    }
}
