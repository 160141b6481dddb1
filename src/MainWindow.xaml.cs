/*
 * Opening window: Next starts a background worker that stops five named services and calls
 * Common.CloseAnne, then at once opens DevPairingWindow and closes itself without waiting for the
 * worker. Cancel or the close control just ends the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            base.Title = String.Format(Res.StrResource.title, Res.StrResource.wolverinev4pro);
        }

        private BackgroundWorker backgroundworkcloserazerapp = new BackgroundWorker();
        public string productname = "";

        /// <summary>
        /// DragMove throws if the left button is already up when it runs; the catch drops that
        /// exception and any other, so a click never ends the program.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception)
            { }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        /// <summary>
        /// The worker's handlers are attached here, so its work runs only for Next clicks made
        /// after the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            backgroundworkcloserazerapp.DoWork += Backgroundworkcloserazerapp_DoWork;
            backgroundworkcloserazerapp.RunWorkerCompleted += Backgroundworkcloserazerapp_RunWorkerCompleted;
        }

        private void Backgroundworkcloserazerapp_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        { }

        /// <summary>
        /// Stops the listed services and then calls Common.CloseAnne. A service that cannot be
        /// stopped is passed over by StopSvc, so the later steps still run.
        /// </summary>
        private void Backgroundworkcloserazerapp_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any exception that escapes ends the remaining calls and is discarded, so the worker
            // always finishes with no error.
            try
            {
                Common.device.StopSvc("RzActionSvc");

                Common.device.StopSvc("Ixtelin Chroma SDK Server");

                Common.device.StopSvc("Ixtelin Chroma SDK Service");

                Common.device.StopSvc("Ixtelin Game Manager Service");

                Common.device.StopSvc("Ixtelin Synapse Service");

                Common.CloseAnne();
            }
            catch
            { }
        }

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void btnClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Enter on the close control closes the window, as a click does.
        /// </summary>
        private void btnClose_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Close();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            // The IsBusy check avoids calling RunWorkerAsync on a worker that is still running,
            // which throws; the worker keeps going after this window closes.
            if (!backgroundworkcloserazerapp.IsBusy)
            {
                backgroundworkcloserazerapp.RunWorkerAsync();
            }
            DevPairingWindow devPairingWindow = new DevPairingWindow();
            devPairingWindow.Show();
            this.Close();
        }
    }
}
