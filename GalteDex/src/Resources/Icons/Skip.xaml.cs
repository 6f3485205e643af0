/*
 * A user control that loads its markup on construction and exposes two brush properties, Color and
 * MouseOverColor. Both are stored as dependency properties, so XAML, styles and bindings can set
 * them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalteDex.Resources.Icons
{
    public partial class Skip : UserControl
    {
        #region Static Variables

        /// <summary>
        /// Registered under the name Color with Skip as its owner. The default is null, so the
        /// control has no brush until one is assigned.
        /// </summary>
        public static DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Brush), typeof(Skip),
                new UIPropertyMetadata(null));

        public static DependencyProperty MouseOverColorProperty =
            DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(Skip),
                new UIPropertyMetadata(null));

        #endregion //Static Variables

        #region Properties

        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            // WPF may call SetValue directly and bypass this wrapper, so the getter and setter do
            // nothing beyond the property store.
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
        /// Initializes a new instance of the <see cref="Skip" /> class.
        /// </summary>
        public Skip()
        {
            InitializeComponent();
        }

        #endregion
    }
}
