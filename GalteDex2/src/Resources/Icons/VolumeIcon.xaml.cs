/*
 * User control that keeps Color and MouseOverColor brushes in the dependency property system; the
 * constructor's InitializeComponent loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex2.Resources.Icons
{
    public partial class VolumeIcon : UserControl
    {
        public VolumeIcon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Browsable and Category below list the wrapper in a designer under Common; the
        /// registration itself sets a null default.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Brush), typeof(VolumeIcon), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register(nameof(MouseOverColor), typeof(Brush), typeof(VolumeIcon), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            // Accessors must stay plain GetValue and SetValue calls, since XAML can set the value
            // without them.
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
