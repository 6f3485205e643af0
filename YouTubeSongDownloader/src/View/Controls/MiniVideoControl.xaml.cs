/*
 * Shows the video player panel while the app's state machine is in Search but not in VideoPlayer,
 * as long as the current player is not stopped. It hides the panel when its bound
 * VideoPlayerViewModel reports "IsStoped". It listens to two sources: the MainViewModel singleton
 * for AppState changes, and the data context for player changes. The data context must be a
 * VideoPlayerViewModel. When the context is replaced, the handler moves from the old model to the
 * new one.
 */
namespace YouTubeSongDownloader.View.Controls {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using AbCommons.Helper;
    using KKCore.Model;
    using YouTubeSongDownloader.Model;
    using YouTubeSongDownloader.ViewModel.ViewModels;

    /// <summary>
    /// Interaction logic for MiniVideoControl.xaml
    /// </summary>
    public partial class MiniVideoControl : UserControl {
        public MiniVideoControl() {
            this.InitializeComponent();
            // AppState notifications come from the singleton no matter what the data context is.
            MainViewModel.Instance.PropertyChanged += this.StateModelOnPropertyChanged;
            this.DataContextChanged += this.OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            if (dependencyPropertyChangedEventArgs.NewValue == null) {
                return;
            }
            var videoPlayerViewModel = dependencyPropertyChangedEventArgs.NewValue as VideoPlayerViewModel;
            if (videoPlayerViewModel == null) {
                // Any non-null context of another type is rejected, and the message names the
                // offending type.
                throw new ArgumentException((dependencyPropertyChangedEventArgs.NewValue.GetType()) +
                                            " is not a VideoPlayerViewModel");
            }

            // The cast holds because every earlier non-null context already passed the type check
            // above.
            if (dependencyPropertyChangedEventArgs.OldValue != null) {
                ((VideoPlayerViewModel)(dependencyPropertyChangedEventArgs.OldValue)).PropertyChanged -=
                    this.AbVideoPlayerViewModelOnPropertyChanged;
            }

            videoPlayerViewModel.PropertyChanged += this.AbVideoPlayerViewModelOnPropertyChanged;
        }

        private void AbVideoPlayerViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs) {
            // Only the "IsStoped" notification matters, and it hides the panel without reading the
            // new value.
            if (propertyChangedEventArgs.PropertyName != "IsStoped") {
                return;
            }
            this.Toggle(false);
        }


        private void StateModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs) {
            if (propertyChangedEventArgs.PropertyName != nameof(MainViewModel.AppState)) {
                return;
            }

            // For example, Search alone gives true, while Search together with VideoPlayer gives
            // false.
            var show = MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.Search);

            if (show) {
                show = !MainViewModel.Instance.FiniteStateMaschiene.IsInState(
                    StateMaschiene.State.VideoPlayer);
            }

            // Applies only when IsStoped is exactly false; a stopped player or a missing view
            // model (null) leaves visibility unchanged.
            if (MainViewModel.Instance.VideoPlayerViewModel?.AbVideoPlayerViewModel?.IsStoped == false) {
                this.Toggle(show);
            }
        }

        private void Toggle(bool show) {
            ViewHelper.ExecuteOnGuiThread(() => {
                if (show) {
                    this.SlideInTabView.ShowContent(this.VideoPlayerControl, 0.3);
                }
                else {
                    this.SlideInTabView.HideContent(this.VideoPlayerControl);
                }
            });
        }
    }
}
