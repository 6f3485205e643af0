/*
 * A user control that loads its markup at construction and holds two Brush values, Color and
 * MouseOverColor, as dependency properties. XAML, styles and bindings can therefore set them as
 * well as code.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class VolumeSmall : UserControl
    {
        #region Static Variables

        /// <summary>
        /// Owner is VolumeSmall and the default is null. Registering the same names on the other
        /// icon classes does not clash, because each registration has its own owner type.
        /// </summary>
        public static DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Brush), typeof(VolumeSmall),
                new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty =
            DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(VolumeSmall),
                new UIPropertyMetadata(null));

        #endregion //Static Variables

        #region Properties

        /// <summary>
        /// Browsable and Category list this property in designer property grids under the Common
        /// group.
        /// </summary>
        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        [Browsable(true)]
        [Category("Common")]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }

        #endregion //Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeSmall" /> class.
        /// </summary>
        public VolumeSmall()
        {
            // Loads the markup; both brushes stay null until assigned.
            InitializeComponent();
        }

        #endregion
    }
}
