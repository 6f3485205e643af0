/*
 * Icon control code-behind: the constructor loads the XAML part, and two Brush dependency
 * properties, Color and MouseOverColor, let markup that places the icon set, bind or style its
 * brushes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Change : UserControl
    {
        /// <summary>
        /// Registered with owner type Change, so other icons can reuse the name "Color"; the string
        /// must match the wrapper property below.
        /// </summary>
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Change), new UIPropertyMetadata(null));
       
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Change), new UIPropertyMetadata(null));
        public Change()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
