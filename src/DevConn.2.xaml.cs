using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SharpVectors.Converters;
using System.Windows.Media.Effects;

namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Interaction logic for DevConn.xaml
    /// </summary>
    public partial class DevConn : UserControl
    {
        /// <summary>
        /// The check mark starts hidden so a new step never looks complete before StepComplete is
        /// set.
        /// </summary>
        public DevConn()
        {
            InitializeComponent();
            checkcircle.Visibility = Visibility.Hidden;
        }

        private Uri svgsource;
        private bool issvg = true;
        private bool complete = false;
        private Color coverlayercolor;
        private ImageSource imagesource;

        /// <summary>
        /// Decides which of the two picture elements the source setters drive. Set it before
        /// assigning a source, because each setter reads it only at the moment of assignment.
        /// </summary>
        public bool IsSVG
        {
            get { return issvg; }
            set
            {
                issvg = value;
            }
        }

        /// <summary>
        /// When IsSVG is true, the value is stored but not shown.
        /// </summary>
        public ImageSource Imagesource
        {
            get { return imagesource; }
            set
            {
                imagesource = value;
                if (!issvg)
                {
                    imagesteppic.Source = imagesource;
                    imagesteppic.Visibility = Visibility.Visible;
                    svgsteppic.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// When IsSVG is false, the value is stored but not shown.
        /// </summary>
        public Uri SVGSource
        {
            get { return svgsource; }
            set
            {
                svgsource = value;
                if (issvg)
                {
                    svgsteppic.Source = svgsource;
                    svgsteppic.Visibility = Visibility.Visible;
                    imagesteppic.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// The check mark is visible only while this is true.
        /// </summary>
        public bool StepComplete
        {
            get => complete;
            set
            {
                complete = value;
                if (complete && value)
                    checkcircle.Visibility = Visibility.Visible;
                else
                    checkcircle.Visibility = Visibility.Hidden;
            }
        }

    }
}
