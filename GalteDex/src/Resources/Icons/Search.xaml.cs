/*
 * Search icon control: the code-behind only loads its XAML and declares Color and MouseOverColor,
 * two Brush dependency properties that markup can set, bind or style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Search : UserControl
    {
        public static DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(Search), new UIPropertyMetadata(null));
       
        /// <summary>
        /// Default null in the metadata; a style or binding must supply the brush, or the value
        /// stays null.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty = DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Search), new UIPropertyMetadata(null));
        public Search()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Common")]
        public Brush Color
        {
            // The cast expects a Brush, which registration with typeof(Brush) enforces for stored
            // values.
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
