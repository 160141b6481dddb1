/*
 * User control that shows a step picture, taken either from an SVG URI or from an ImageSource,
 * plus a check circle that marks the step complete. IsSVG decides which source a later assignment
 * displays, so it must be set before the source; changing it afterwards does not swap the visible
 * elements.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Interaction logic for LargeDevConn.xaml
    /// </summary>
    public partial class LargeDevConn : UserControl
    {
        public LargeDevConn()
        {
            InitializeComponent();
            // Starts unmarked, which matches the false default of StepComplete.
            checkcircle.Visibility = System.Windows.Visibility.Hidden;
        }

        private Uri svgsource;
        private bool issvg = true;
        private bool complete = false;
        private Color coverlayercolor;
        private ImageSource imagesource;

        public bool IsSVG
        {
            get { return issvg; }
            set
            {
                issvg = value;
            }
        }

        public ImageSource Imagesource
        {
            get { return imagesource; }
            set
            {
                imagesource = value;
                // The value is always stored, but the picture elements change only when IsSVG is
                // false; SVGSource is the mirror case and applies only when it is true.
                if (!issvg)
                {
                    imagesteppic.Source = imagesource;
                    imagesteppic.Visibility = System.Windows.Visibility.Visible;
                    svgsteppic.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public Uri SVGSource
        {
            get { return svgsource; }
            set
            {
                svgsource = value;
                if (issvg)
                {
                    svgsteppic.Source = svgsource;
                    svgsteppic.Visibility = System.Windows.Visibility.Visible;
                    imagesteppic.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        public bool StepComplete
        {
            get => complete;
            set
            {
                complete = value;
                if (complete)
                    checkcircle.Visibility = System.Windows.Visibility.Visible;
                else
                    checkcircle.Visibility = System.Windows.Visibility.Hidden;
            }
        }

    }
}
