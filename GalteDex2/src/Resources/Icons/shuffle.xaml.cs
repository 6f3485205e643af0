/*
 * User control exposing a single Color brush as a dependency property for styles and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex2.Resources.Icons
{
    public partial class shuffle : UserControl
    {
        public shuffle()
        {
            InitializeComponent();
        }

        public static DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Brush), typeof(shuffle), new UIPropertyMetadata(null));

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            // Wrapper over GetValue and SetValue; XAML may set the value without calling it, so
            // add no logic here.
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
    }
}
