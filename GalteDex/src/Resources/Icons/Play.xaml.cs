/*
 * Play icon control with the same shape as the other icons: construction loads the markup, and two
 * Brush dependency properties carry the normal and mouse-over brushes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Play : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Play), new UIPropertyMetadata(null));
       
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Play), new UIPropertyMetadata(null));
        public Play()
        {
            // Loads the compiled XAML content into this instance; anything that reads the visual
            // tree must come after it.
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
            // Returns null when nothing has set or bound the brush, since the metadata default is
            // null.
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
