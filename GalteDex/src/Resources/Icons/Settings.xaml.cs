/*
 * Settings icon control: after loading its XAML, the class holds two Brush dependency properties,
 * Color and MouseOverColor, registered on the Settings type so they do not clash with the same
 * names on the other icons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Settings : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Settings), new UIPropertyMetadata(null));
       
        /// <summary>
        /// Registering this name a second time for Settings would throw, so each owner type
        /// declares it once.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Settings), new UIPropertyMetadata(null));
        public Settings()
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
            // Plain wrapper over the dependency property; the property system holds the value.
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
    }
}
