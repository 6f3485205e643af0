/*
 * Pause icon control: InitializeComponent builds the XAML content, and Color and MouseOverColor
 * are Brush dependency properties whose null default means an unset brush reads back as null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Pause : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Pause), new UIPropertyMetadata(null));

       
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Pause), new UIPropertyMetadata(null));
        public Pause()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Browsable and Category make the property appear under "Common" in the designer's
        /// property grid.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            // XAML and bindings call GetValue and SetValue directly, so code added to this wrapper
            // would not run for them.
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
