/*
 * A format tile whose IsSelected flag flips on every mouse-down handled by it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for FormatControl.xaml
    /// </summary>
    public partial class FormatControl : UserControl
    {
        /// <summary>
        /// Starts unselected; as a dependency property the flag can be bound or styled from XAML.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(FormatControl), new PropertyMetadata(false));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public FormatControl()
        {
            InitializeComponent();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = !IsSelected;
        }
    }
}
