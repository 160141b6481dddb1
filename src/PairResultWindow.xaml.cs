/*
 * Shows the outcome of a pairing run and offers the next move. The caller sets PairResult before
 * Show, because Window_Loaded reads it once to choose the success or failure layout. On failure
 * the main button becomes Retry, which reopens DevPairingWindow. Back returns to a new MainWindow,
 * and the close controls just close.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Interaction logic for PairResultWindow.xaml
    /// </summary>
    public partial class PairResultWindow : Window
    {
        public PairResultWindow()
        {
            InitializeComponent();
            base.Title = string.Format(Res.StrResource.title, Res.StrResource.wolverinev4pro);
        }

        /// <summary>
        /// Defaults to false, so a window shown without setting it displays the failure layout.
        /// </summary>
        public bool PairResult { get; set; } = false;

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Success swaps in the device picture and green result text (RGB 68, 214, 44). Failure
            // leaves the picture as it is, turns the text red and relabels the main button with
            // the upper-cased retry string.
            if (PairResult)
            {
                image_dev.Stretch = Stretch.Uniform;
                image_dev.Source = new BitmapImage(new System.Uri("Home/wolverinev4pro.png", System.UriKind.Relative));
                pairingresult.Content = Res.StrResource.pairsuccess;
                message.Content = Res.StrResource.messageafterupdate;
                pairingresult.Foreground = new SolidColorBrush(Color.FromRgb(68, 214, 44));
            }
            else
            {
                pairingresult.Foreground = new SolidColorBrush(Colors.Red);
                pairingresult.Content = Res.StrResource.pairfail;
                message.Content = Res.StrResource.strretry;
                Closebtn.Content = Res.StrResource.Retry.ToUpper();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.DragMove();
        }

        private void backbtn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
            this.Close();
        }

        /// <summary>
        /// The button's meaning follows PairResult: after success it only closes, and after failure
        /// it restarts the wizard at screen 0 in a new DevPairingWindow.
        /// </summary>
        private void Closebtn_Click(object sender, RoutedEventArgs e)
        {
            if (PairResult)
                this.Close();
            else
            {
                DevPairingWindow devPairingWindow = new DevPairingWindow();
                devPairingWindow.Show();
                this.Close();
            }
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

        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void btnClose_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter on the close control closes the window, as a click does.
            if (e.Key == Key.Return)
                Close();
        }
    }
}
