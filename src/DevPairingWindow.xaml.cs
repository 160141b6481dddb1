/*
 * Runs a three-screen wired pairing wizard tracked by stepnum (0 to 2), enabling Next or Pair only
 * once the matching device is present. Connection state comes from a DeviceListener fed with
 * window messages through the WndProc hook, seeded on load by Common.device.IsExist checks, and
 * each device event refreshes the screen. updateuipng lays out the current screen and then calls
 * updateui, which marks steps complete and sets the button state. On the last screen Pair runs
 * PairingCommon.WiredPairing on a BackgroundWorker, and its completion replaces this window with a
 * PairResultWindow.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.ComponentModel;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Interaction logic for DevPairingWindow.xaml
    /// </summary>
    public partial class DevPairingWindow : Window
    {
        public DevPairingWindow()
        {
            InitializeComponent();
            base.Title = String.Format(Res.StrResource.title, Res.StrResource.wolverinev4pro);
        }

        /// <summary>
        /// The window handle exists only from this point, so the hook and the listener start here;
        /// this runs before Window_Loaded, which adds the devices and the event handler.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = System.Windows.PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
                listener.Start(source.Handle);
            }
        }

        /// <summary>
        /// Compared against each DeviceListenerEvent's VidPid to tell dongle events from controller
        /// events.
        /// </summary>
        public Common.VidPid vidpid_dongle = new Common.VidPid("1532", "0A78");
        public Common.VidPid vidpid_controller = new Common.VidPid("1532", "0A74");

        /// <summary>
        /// Screen index: 0 shows the step1 text, 1 shows step2 and step3 together, 2 shows step4;
        /// Back and Next move it by one within 0 to 2.
        /// </summary>
        private int stepnum = 0; // number of step
        private bool dongleconn = false; // dongle connection
        private bool controllerconn = false; // controller connection
        /// <summary>
        /// True from the Pair click until the worker completes; while it is set, device events skip
        /// updateui so it cannot re-enable the buttons.
        /// </summary>
        private bool ispairing = false;

        private BackgroundWorker wiredpairing = new BackgroundWorker();
        /// <summary>
        /// Set up in Window_Loaded as a 3-second timer; on screen 0 it holds Next disabled until
        /// its first tick.
        /// </summary>
        private DispatcherTimer controllerConnectionDelay = new DispatcherTimer();

        #region Listener
        private DeviceListener listener = new DeviceListener();
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// Only the two registered devices change state. A controller unplugged on screen 2 drops
        /// the wizard back to screen 1, whose Next stays disabled until the controller returns.
        /// </summary>
        private void Listener_RaiseDeviceEvent(object sender, DeviceListenerEvent e)
        {
            if (vidpid_dongle == e.GetVidPid())
            {
                if (e.IsConnected())
                {
                    dongleconn = true;
                }
                else
                {
                    dongleconn = false;
                }
            }
            else if (vidpid_controller == e.GetVidPid())
            {
                if (e.IsConnected())
                {
                    controllerconn = true;
                }
                else
                {
                    controllerconn = false;

                    if (stepnum == 2)
                    {
                        stepnum = 1;
                        updateuipng();
                    }
                }
            }

            if (!ispairing)
                updateui();
        }

        /// <summary>
        /// Passes every message to the listener and sets handled to false, so normal window
        /// processing still runs and the returned value is not used.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            listener.Process(msg, wParam, lParam);
            handled = false;
            return IntPtr.Zero;
        }
        #endregion

        /// <summary>
        /// A left press anywhere on the window background starts a window drag.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;

        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// On screen 0 Back leaves the wizard for a new MainWindow; otherwise it steps back one
        /// screen and rebuilds it.
        /// </summary>
        private void backbtn_Click(object sender, RoutedEventArgs e)
        {
            if (stepnum > 0)
            {
                stepnum--;
                updateuipng();
            }
            else
            {
                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
                Close();
            }
        }

        /// <summary>
        /// Screens 0 and 1 just advance. On screen 2 the buttons are disabled and ispairing is set
        /// before the worker starts; the IsBusy check keeps a repeat click from calling
        /// RunWorkerAsync on a running worker, which throws.
        /// </summary>
        private void pairbtn_Click(object sender, RoutedEventArgs e)
        {
            if (stepnum < 2)
            {
                stepnum++;
                updateuipng();
            }
            else
            {
                pairbtn.IsEnabled = false;
                backbtn.IsEnabled = false;
                ispairing = true;
                if (!wiredpairing.IsBusy)
                {
                    wiredpairing.RunWorkerAsync();
                }
            }
        }

        private void RegisterListener()
        {
            listener.AddDevice(vidpid_dongle);
            listener.AddDevice(vidpid_controller);
            listener.RaiseDeviceEvent += Listener_RaiseDeviceEvent;
        }

        /// <summary>
        /// Lays out the screen for stepnum, treating any value other than 0 or 1 as screen 2, and
        /// ends with updateui for completion marks and button state.
        /// </summary>
        private void updateuipng()
        {
            if (stepnum == 0)
            {
                panelSteps.Visibility = Visibility.Hidden;
                panelStep3.Visibility = Visibility.Visible;
                step3.Content = Res.StrResource.step1;
                step3image.Imagesource = new BitmapImage(new System.Uri("Wired/conncontroller.png", UriKind.Relative));
                step3message.Text = Res.StrResource.conncontroller;
                pairbtn.Content = Res.StrResource.next;
                pairbtn.IsEnabled = false;
                // Next starts disabled and the timer enables it after 3 seconds, whether or not
                // the controller has been seen.
                controllerConnectionDelay.Start();
            }
            else if (stepnum == 1)
            {
                // Leaving screen 0 stops the timer, so a tick still pending from that screen
                // cannot enable the button on a later one.
                controllerConnectionDelay.Stop();
                panelSteps.Visibility = Visibility.Visible;
                panelStep3.Visibility = Visibility.Hidden;
                step1.Content = Res.StrResource.step2;
                step2.Content = Res.StrResource.step3;
                pairbtn.Content = Res.StrResource.next;
            }
            else
            {
                controllerConnectionDelay.Stop();
                panelSteps.Visibility = Visibility.Hidden;
                panelStep3.Visibility = Visibility.Visible;
                step3.Content = Res.StrResource.step4;
                step3image.Imagesource = new BitmapImage(new System.Uri("Wired/plugdongle.png", UriKind.Relative));
                step3message.Text = Res.StrResource.saget1xdongleenterpairmode;
                pairbtn.Content = Res.StrResource.pair;
            }

            updateui();
        }

        /// <summary>
        /// A dimmed panel (opacity 0.35) with a check mark stands for a finished step. Screen 1
        /// needs only the controller and screen 2 only the dongle; screen 0 leaves the button to
        /// the delay timer.
        /// </summary>
        private void updateui()
        {
            // update graphic
            if (stepnum == 0)
            {
                Step2panel.Opacity = 1.0f;
                step2image.StepComplete = false;

            }
            else if (stepnum == 1)
            {
                // Both panels on screen 1 depend on the same controller flag, so they are marked
                // complete or reset together.
                if (controllerconn)
                {
                    Step1panel.Opacity = 0.35;
                    step1image.StepComplete = true;

                    Step2panel.Opacity = 0.35;
                    step2image.StepComplete = true;

                    pairbtn.IsEnabled = true;
                }
                else
                {
                    Step1panel.Opacity = 1.0f;
                    step1image.StepComplete = false;
                    Step2panel.Opacity = 1.0f;
                    step2image.StepComplete = false;
                    pairbtn.IsEnabled = false;
                }
            }
            else if (stepnum == 2)
            {
                if (dongleconn)
                {
                    Step3panel.Opacity = 0.35;
                    step3image.StepComplete = true;
                    pairbtn.IsEnabled = true;
                }
                else
                {
                    Step3panel.Opacity = 1.0f;
                    step3image.StepComplete = false;
                    pairbtn.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// The handlers and the timer interval are set before updateuipng, because screen 0 starts
        /// the timer at once. The IsExist checks cover devices that are already present before the
        /// listener reports any change.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterListener();

            // IsExist takes numeric IDs, so the hex strings are parsed base 16; for example "1532"
            // becomes 5426.
            if (Common.device.IsExist(Convert.ToUInt32(vidpid_controller.GetVID(), 16), Convert.ToUInt32(vidpid_controller.GetPID(), 16)))
                controllerconn = true;
            else
                controllerconn = false;

            if (Common.device.IsExist(Convert.ToUInt32(vidpid_dongle.GetVID(), 16), Convert.ToUInt32(vidpid_dongle.GetPID(), 16)))
                dongleconn = true;
            else
                dongleconn = false;

            wiredpairing.DoWork += Pairing_DoWork;
            wiredpairing.RunWorkerCompleted += Pairing_RunWorkerCompleted;

            controllerConnectionDelay.Interval = new TimeSpan(0, 0, 3);
            controllerConnectionDelay.Tick += ControllerConnectionDelay_Tick;

            updateuipng();
        }

        /// <summary>
        /// Acts once: it stops itself on the first tick and enables Next only if the user is still
        /// on screen 0.
        /// </summary>
        private void ControllerConnectionDelay_Tick(object sender, EventArgs e)
        {
            controllerConnectionDelay.Stop();
            if (stepnum == 0)
            {
                pairbtn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only a result of 1 counts as success. Any other value, including null (which converts to
        /// 0), or an error thrown by the pairing, shows the failure window. Either way the result
        /// window replaces this one.
        /// </summary>
        private void Pairing_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so that device events refresh the screen again.
            ispairing = false;
            if (e.Error == null && Convert.ToInt32(e.Result) == 1)
            {
                PairResultWindow pairResultWindow = new PairResultWindow();
                pairResultWindow.PairResult = true;
                pairResultWindow.Show();
                Close();
            }
            else
            {
                PairResultWindow pairResultWindow = new PairResultWindow();
                pairResultWindow.PairResult = false;
                pairResultWindow.Show();
                Close();
            }

            pairbtn.IsEnabled = true;
            backbtn.IsEnabled = true;
            pairbtn.Focus();
        }

        /// <summary>
        /// Runs on a worker thread, so it reads only the two VidPid fields and touches no controls;
        /// an exception thrown here reaches the completed handler as e.Error.
        /// </summary>
        private void Pairing_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = PairingCommon.WiredPairing(vidpid_dongle, vidpid_controller);
        }

        private void backbtn_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void backbtn_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void btnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void btnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Enter on the close control closes the window, as a click does.
        /// </summary>
        private void btnClose_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                Close();
        }

        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
