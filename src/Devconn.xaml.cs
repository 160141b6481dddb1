/*
 * Code-behind for a step indicator that shows either an SVG or a bitmap picture, plus a check
 * circle that marks the step as done. IsSVG decides which picture element a source setter shows,
 * so it must be set before the source. The setter for the other kind only stores its value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Resources;
using SharpVectors.Converters;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// DevConn.xaml 的互動邏輯
    /// </summary>
    public partial class DevConn : UserControl
    {
        private Uri svgsource;
        private bool complete, issvg = true;
        private System.Windows.Media.Color coverlayercolor;
        private ImageSource imagesource;

        public DevConn()
        {
            InitializeComponent();         
            // The check circle starts hidden and appears only when StepComplete is set to true.
            checkcircle.Visibility = Visibility.Hidden;
        }
       
        /// <summary>
        /// Changing this flag alone does not swap which picture is visible. Only the next
        /// Imagesource or SVGSource assignment does.
        /// </summary>
        public bool IsSVG
        {
            get { return issvg; }
            set { issvg = value; }
        }

        public ImageSource Imagesource
        {
            get { return imagesource; }
            set
            {
                imagesource = value;
                if (!issvg)
                {
                    // Display the image this way
                    imagesteppic.Source = imagesource;
                    imagesteppic.Visibility = Visibility.Visible;
                    svgsteppic.Visibility = Visibility.Hidden;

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
                    // Display the svg this way
                    svgsteppic.Source = svgsource;
                    svgsteppic.Visibility = Visibility.Visible;
                    imagesteppic.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Setting it to false hides the circle again, so a step can be unmarked.
        /// </summary>
        public bool StepComplete
        {
            get { return complete; }
            set
            {
                complete = value;
                // Check box
                if (complete)
                {
                    checkcircle.Visibility = Visibility.Visible;
                }
                else 
                {
                    checkcircle.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
