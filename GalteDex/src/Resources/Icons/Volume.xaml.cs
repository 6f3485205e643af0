/*
 * A user control that loads its markup when constructed and carries two Brush dependency
 * properties, Color and MouseOverColor. XAML, styles or bindings can set either one.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Volume : UserControl
    {
        #region Static Variables

        public static DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Brush), typeof(Volume),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Same shape as ColorProperty: a Brush registered for Volume with a null default. The
        /// registered name must match the wrapper's name for XAML to resolve it.
        /// </summary>
        public static DependencyProperty MouseOverColorProperty =
            DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Volume),
                new UIPropertyMetadata(null));

        #endregion //Static Variables

        #region Properties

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
            // Casting null to Brush succeeds, so a read before any assignment returns null rather
            // than throwing.
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }

        #endregion //Properties

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="Volume" /> class.
        /// </summary>
        public Volume()
        {
            // Loads the control's markup. Color and MouseOverColor keep their null defaults until
            // something sets them.
            InitializeComponent();
        }

        #endregion
    }
}
