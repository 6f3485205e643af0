/*
 * Shows a slide-in container only while the bound flag IsAdditionalTestValid is true and the main
 * view model's download list holds at least one song, and hides it whenever a search starts. A
 * change to the flag and a change to the observed collection both run Check, which decides
 * visibility. Toggle then shows or hides the container on the GUI thread.
 */
namespace YouTubeSongDownloader.View.Controls {
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using AbCommons.Helper;
    using YouTubeSongDownloader.ViewModel.ValueObjects;
    using YouTubeSongDownloader.ViewModel.ViewModels;

    /// <summary>
    /// Interaction logic for DownloadSelectedControl.xaml
    /// </summary>
    public partial class DownloadSelectedControl : UserControl {
        /// <summary>
        /// Defaults to false, so the container stays hidden until a binding sets the flag to true.
        /// </summary>
        public static readonly DependencyProperty IsAdditionalTestValidProperty
            = DependencyProperty.Register("IsAdditionalTestValid", typeof(bool), typeof(DownloadSelectedControl),
                new PropertyMetadata(false, PropertyChangedCallback));

        /// <summary>
        /// Runs on every change of the flag, in either direction, so turning it false hides the
        /// container at once.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            ((DownloadSelectedControl)dependencyObject).Check();
        }

        public bool IsAdditionalTestValid {
            get { return (bool)this.GetValue(IsAdditionalTestValidProperty); }
            set { this.SetValue(IsAdditionalTestValidProperty, value); }
        }

        public DownloadSelectedControl() {
            this.InitializeComponent();
            // The event is static, so a search started from any SearchControl hides this
            // container, whatever the flag says.
            SearchControl.searchStarted += this.SearchControl_searchStarted;
        }

        private void SearchControl_searchStarted(object sender, PropertyChangedEventArgs e) {
            this.Toggle(false);
        }

        private void SlideInTabViewOnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e) {
            // Detaching from the old collection first means edits to a replaced list no longer
            // trigger Check; both casts throw InvalidCastException if the context is not an
            // ObservableCollection<SongValueObject>.
            if (e.OldValue != null) {
                ((ObservableCollection<SongValueObject>)e.OldValue).CollectionChanged -=
                    this.DownloadListOnCollectionChanged;
            }
            if (e.NewValue != null) {
                ((ObservableCollection<SongValueObject>)e.NewValue).CollectionChanged +=
                    this.DownloadListOnCollectionChanged;
                // Checks immediately so visibility matches the new list's contents before any edit
                // arrives.
                this.Check();
            }
        }

        private void
            DownloadListOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
            this.Check();
        }

        private void Check() {
            // Reads the list through the singleton rather than the collection that raised the
            // event.
            var downloadList = MainViewModel.Instance.DownloadModel.DownloadList;
            // For example, flag true with 0 songs hides the container, and flag true with 2 songs
            // shows it.
            this.Toggle(IsAdditionalTestValid && downloadList.Count != 0);
        }

        private void Toggle(bool show) {
            // Every show or hide from this control goes through ExecuteOnGuiThread.
            ViewHelper.ExecuteOnGuiThread(() => {
                if (show) {
                    this.SlideInTabView.ShowContent(this.Container, 0.3);
                }
                else {
                    this.SlideInTabView.HideContent(this.Container);
                }
            });
        }
    }
}
