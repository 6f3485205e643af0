/*
 * Shows and hides a slide-in error notice from the bindable IsActive flag. Activating it also
 * restarts a timeout whose completion sets MainViewModel.Instance.ErrorModel.IsError to false.
 */
using System.Windows;
using Artefact.Animation;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ViewModels;
using UserControl = System.Windows.Controls.UserControl;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for ErrorUserControl.xaml
    /// </summary>
    public partial class ErrorUserControl : UserControl
    {
        /// <summary>
        /// Defaults to false, and the callback runs only on a change, so a control created inactive
        /// does not play the hide animation at start-up.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(ErrorUserControl), new PropertyMetadata(false, IsActiveChangedCallback));
        private System.Windows.Media.SolidColorBrush _checkMarkColor;
        /// <summary>
        /// Each control owns its own timeout, but its completion always clears the one shared
        /// IsError flag on the main view model.
        /// </summary>
        private readonly Timeout _timeout = new Timeout(15000, true).OnComplete(delegate
        {
            MainViewModel.Instance.ErrorModel.IsError = false;
        });

        /// <summary>
        /// Every change slides the notice in or out. Activating it also starts the control's 15000 ms
        /// timeout anew, which clears IsError on the main view model.
        /// </summary>
        private static void IsActiveChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ErrorUserControl)d).Toggle((bool)e.NewValue);

            if ((bool)e.NewValue)
            {
                ((ErrorUserControl)d)._timeout.Start();
            }
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public ErrorUserControl()
        {
            InitializeComponent();
        }

        private void Toggle(bool show)
        {
            // Both slides take 0.3 and are run through ViewHelper.ExecuteOnGuiThread.
            ViewHelper.ExecuteOnGuiThread(delegate
            {
                if (show)
                    SlideInTabView.ShowContent(SlideInContainer, 0.3);
                else
                    SlideInTabView.HideContent(SlideInContainer, 0.3);
            });
        }
    }
}
