/*
 * Runs the navigation list: choosing an entry fires that entry's event on the main state machine,
 * and adding downloads makes the downloads entry flash. The data context is expected to be a
 * MainViewModel. If its Downloads collection already exists, the control subscribes to it
 * directly. Otherwise it waits for a "Downloads" property notification and subscribes then.
 */
namespace YouTubeSongDownloader.View.Controls {
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using KKCore.ViewModel.Commands;
    using YouTubeSongDownloader.Model;
    using YouTubeSongDownloader.ViewModel.ValueObjects;
    using YouTubeSongDownloader.ViewModel.ViewModels;

    /// <summary>
    /// Interaction logic for NavigationControl.xaml
    /// </summary>
    public partial class NavigationControl : UserControl {
        public NavigationControl() {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            // Removes both possible handlers from the old context; removing a handler that was
            // never attached does nothing.
            if (dependencyPropertyChangedEventArgs.OldValue != null) {
                // Throws InvalidCastException if the context is not a MainViewModel.
                var mainViewModel = (MainViewModel)dependencyPropertyChangedEventArgs.OldValue;
                mainViewModel.PropertyChanged -= this.ModelOnPropertyChanged;
                if (mainViewModel.DownloadModel.Downloads != null) {
                    mainViewModel.DownloadModel.Downloads.CollectionChanged -= this.DownloadsOnCollectionChanged;
                }
            }
            if (dependencyPropertyChangedEventArgs.NewValue != null) {
                var mainViewModel = (MainViewModel)dependencyPropertyChangedEventArgs.NewValue;
                if (mainViewModel.DownloadModel.Downloads != null) {
                    mainViewModel.DownloadModel.Downloads.CollectionChanged += this.DownloadsOnCollectionChanged;
                }
                else {
                    // Defers subscription until Downloads is set, and this property handler stays
                    // attached afterward.
                    mainViewModel.PropertyChanged += this.ModelOnPropertyChanged;
                }
            }
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs) {
            // The property name is matched as a literal string.
            if (propertyChangedEventArgs.PropertyName != "Downloads") {
                return;
            }
            // This subscribes through the singleton rather than the sender, once however often
            // "Downloads" changes.
            MainViewModel.Instance.DownloadModel.Downloads.CollectionChanged -=
                this.DownloadsOnCollectionChanged;
            MainViewModel.Instance.DownloadModel.Downloads.CollectionChanged +=
                this.DownloadsOnCollectionChanged;
        }

        private void DownloadsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs) {
            // NewItems is null for a reset, so removals and resets never flash; only additions do.
            if (notifyCollectionChangedEventArgs.NewItems?.Count > 0) {
                // For example, adding one download flashes the entry whose Type equals
                // OpenDownloads.
                this.Flash(StateMaschiene.Event.OpenDownloads);
            }
        }

        /// <summary>
        /// Choosing an entry fires its event where the state machine allows it; the choice is then
        /// cleared, so the same entry can be chosen again after the state has moved on.
        /// </summary>
        private void ListBoxOnSelectionChanged(object sender, SelectionChangedEventArgs e) {
            var navigationValueObject = this.ListBox.SelectedItem as NavigationValueObject;
            // Clearing the selection at the end re-enters this handler with no item, and this
            // return ends that second pass.
            if (navigationValueObject == null) {
                return;
            }
            // Each selection builds a new command bound to the singleton's state machine.
            var fireEvent = new FsmFireEventCommand { Fsm = MainViewModel.Instance.FiniteStateMaschiene };
            // When the state machine refuses the event, nothing fires, but the selection is still
            // cleared.
            if (fireEvent.CanExecute(navigationValueObject.Type)) {
                fireEvent.Execute(navigationValueObject.Type);
            }
            this.ListBox.SelectedItem = null;
        }

        private void Flash(System.IComparable type) {
            // Each item is cast to NavigationValueObject, so any other item type throws.
            foreach (NavigationValueObject navigationValueObject in this.ListBox.Items) {
                // The static Equals handles null and compares boxed values such as enums by value.
                // Only the first match is flagged, and no match leaves every entry untouched.
                if (Equals(navigationValueObject.Type, type)) {
                    // Nothing in this control sets Flash back to false.
                    navigationValueObject.Flash = true;
                    return;
                }
            }
        }
    }
}
