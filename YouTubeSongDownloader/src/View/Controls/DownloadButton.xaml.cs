/*
 * Drives a per-song pop-up toggled by the button: IsOpen holds its state, Offset positions it, and
 * Song mirrors a non-null SongValueObject data context. A static field remembers the last button
 * that set IsOpen, so opening one button's pop-up closes any other. The pop-up also closes when
 * the control is hidden, when the main view model reports an AppState change, when the window
 * moves, or when the timeout completes after the mouse leaves. Moving the mouse back over the
 * button stops that timeout. Its add action appends Song to the main view model's download list.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Artefact.Animation;
using JetBrains.Annotations;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using SystemParameters = System.Windows.SystemParameters;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for DownloadButton.xaml
    /// </summary>
    public partial class DownloadButton : INotifyPropertyChanged
    {
        private bool _isOpen;
        private readonly Timeout _timeout;
        private double _offset;
        private SongValueObject _song;
        private static DownloadButton _downloadButtonPopUpOpen;

        #region Constructors

        public DownloadButton()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            _timeout = new Timeout(4000, true).OnComplete(delegate
            {
                // A button whose pop-up is already closed must not close another button's pop-up.
                if (IsOpen)
                    Close();
            });

            // Attached only while the button is in the window, so the view model keeps no removed
            // button alive.
            Loaded += (sender, args) => MainViewModel.Instance.PropertyChanged += StateModelOnPropertyChanged;
            Unloaded += (sender, args) => MainViewModel.Instance.PropertyChanged -= StateModelOnPropertyChanged;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Hiding the control closes an open pop-up; becoming visible again never reopens it.
            if ((bool)dependencyPropertyChangedEventArgs.NewValue == false && IsOpen)
                IsOpen = false;
        }

        private void StateModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "AppState" && IsOpen)
                IsOpen = false;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var song = (SongValueObject)dependencyPropertyChangedEventArgs.NewValue;
            // A null data context is ignored, so Song keeps the last song instead of becoming
            // null.
            if (song == null) return;
            Song = song;
        }

        #endregion

        #region Properties
        public bool IsOpen
        {
            get => _isOpen;

            set
            {
                // Every set, even one that changes nothing, first closes the pop-up of the
                // previously recorded button and then records this one; the other button's Close
                // runs this setter on itself, finds itself recorded, and so does not recurse.
                if (_downloadButtonPopUpOpen != null && !_downloadButtonPopUpOpen.Equals(this))
                    _downloadButtonPopUpOpen.Close();
                _downloadButtonPopUpOpen = this;

                if (value == _isOpen)
                    return;

                _isOpen = value;
                OnPropertyChanged();
                // Offset is announced together with IsOpen so bindings read the widths as they are
                // at the moment of opening or closing.
                OnPropertyChanged(nameof(Offset));

                var window = Window.GetWindow(Button);
                // Without a window no LocationChanged handler is attached or detached.
                if (window == null) return;

                if (value)
                    window.LocationChanged += ClosePopUp;
                else
                    window.LocationChanged -= ClosePopUp;
            }
        }

        private void ClosePopUp(object sender, EventArgs args)
        {
            IsOpen = false;
        }

        public double Offset
        {
            get
            {
                var isRightAlign = SystemParameters.MenuDropAlignment;
                // Centres the pop-up over the button from the left, or from the right when menus
                // drop right-aligned; with a 200 wide container and a 40 wide button that gives
                // -100 + 20 = -80, or 100 + 20 = 120.
                var newOffset = -(Container.ActualWidth / 2) + Button.ActualWidth / 2;

                if (isRightAlign)
                    newOffset = Container.ActualWidth / 2 + Button.ActualWidth / 2;

                return newOffset;
            }
        }

        public SongValueObject Song
        {
            get => _song;

            set
            {
                if (Equals(value, _song)) return;
                _song = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Members
        private void ButtonClicked(object sender, RoutedEventArgs e)
        {
            IsOpen = !IsOpen;
        }

        private void Close()
        {
            IsOpen = false;
        }

        /// <summary>Puts the song on the download list, which is downloaded as a whole.</summary>
        private void AddToDownloadList(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.DownloadModel.DownloadList.Add(Song);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving starts the close timeout, and entering again stops it, so the pop-up stays
            // open while the mouse is over it.
            _timeout.Start();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            _timeout.Stop();
        }

        #endregion

        #region NotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
