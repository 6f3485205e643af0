/*
 * Code-behind for the media list and player view. It builds a MediaViewModel around the
 * VlcMediaPlayer element and rebuilds that player whenever the view model's error helper reports
 * an exception. It also copies the slider's blocked flag into the view model. The search box
 * handlers put a localized placeholder in and take it out, and pass the typed text to Filter. A
 * click on a list item selects and plays that item. The tag button opens the tagging overlay only
 * when the selected audio item is not playing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LordaNia;
using CytaLin.Logging;
using GalteDex2.Helper;
using GalteDex2.Model;
using GalteDex2.ViewModel.ViewModels;

namespace GalteDex2.View.Views
{
    public partial class MediaView : UserControl
    {
        private MediaViewModel _playerViewModel;
       

        public MediaView()
        {
            InitializeComponent();
            _playerViewModel = new MediaViewModel(VlcMediaPlayer);
            _playerViewModel.errorHelper.ErrorHandlingEvent += HandleVlcError;
            // The slider helper's event carries a bool saying whether the slider currently blocks
            // position updates.
            MediaPositionSlider.sliderHelper.updateEvent += HandleBlockedStatus;
            DataContext = _playerViewModel;
            ShowTaggingToolTip();
        }

        private void ShowTaggingToolTip()
        {
            TagButton.SetResourceReference(ToolTipProperty, "GalteDex2.TaggingToolTip");
        }

        private void HandleBlockedStatus(object sender, bool isBlocked)
        {
            // Logs only when the flag actually changes, so repeated events with the same value add
            // no log lines; the assignment still runs every time.
            if (_playerViewModel.IsPositionUpdateBlocked != isBlocked) Log.Instance.Info("Media Position Update is blocked: " + isBlocked);
            _playerViewModel.IsPositionUpdateBlocked = isBlocked;
        }

        private void HandleVlcError(object sender, Exception error)
        {
            Log.Instance.Error("Intercept Vlc Error and rebuild player", error);
            // The error is logged and the player element rebuilt instead of being rethrown.
            VlcMediaPlayer.RebuildPlayer();
        }

       // source: http://stackoverflow.com/questions/19738951/change-the-color-of-watermark-textbox-when-setting-the-text-dynamically-wpf
        private void ResetText(object sender, RoutedEventArgs eventArgs)
        {
            TextBox t = (TextBox) sender;
            if (t != null)
            {
                var text = Application.Current.FindResource("GalteDex2.SearchTitleArtist");
                // Clears the box only when it holds the placeholder, so text the user typed
                // survives a focus change.
                if (t.Text.Equals(text))
                {
                    t.Text = string.Empty;
                }
            }
        }

        private void SetText(object sender, RoutedEventArgs eventArgs)
        {
            var t = (TextBox) sender;
            if (t != null && _playerViewModel != null)
            {
                if (t.Text == string.Empty)
                {
                    // Writes the placeholder back only into an empty box; "as string" gives null
                    // if the resource is not a string.
                    t.Text = Application.Current.FindResource("GalteDex2.SearchTitleArtist") as string;
                }
            }
        }

        /// <summary>The placeholder shows all items, as an empty box does.</summary>
        private void FilterItems(object sender, TextChangedEventArgs e)
        {
            var placeholder = Application.Current.TryFindResource("GalteDex2.SearchTitleArtist") as string;
            // Writing the placeholder in SetText also raises TextChanged; this comparison keeps
            // that from filtering on the placeholder text.
            _playerViewModel?.Filter(Searchbox.Text == placeholder ? string.Empty : Searchbox.Text);
        }

        private void PlaySongDirectlyHandler(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is the innermost element clicked, whose inherited DataContext is the
            // row's item; clicks that hit no MediaItem give null and are ignored.
            var clickedItem = ((FrameworkElement)e.OriginalSource).DataContext as MediaItem;
            if (clickedItem == null)
            {
                return;
            }
            try
            {
                // Selection and the collection view's current item are set before PlayCommand
                // runs, so the command sees them already in sync.
                _playerViewModel.SelectedMediaItem = clickedItem;
                _playerViewModel.MediaItems.MoveCurrentTo(clickedItem);
                _playerViewModel.PlayCommand.Execute(clickedItem);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex.Message);
                // Any exception while starting playback is handled like a VLC error: it is logged,
                // then the player is rebuilt.
                HandleVlcError(sender, ex);

            }
        }

        private void ToggleFullScreen(object sender, MouseButtonEventArgs e)
        {
            CommandHelper.ToggleApplication.Execute(null);
        }

        private void ScrollToSelected(object sender, SelectionChangedEventArgs e)
        {
            // offenbar auch bei gesetztem auto scroll immer noch nötig. 
            if (ItemList.SelectedItem != null)
            {
                ItemList.ScrollIntoView(ItemList.SelectedItem);
            }
        }

        private void Searchbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ItemList.Focus();
            }
        }

        private void TagView_OnClick(object sender, RoutedEventArgs e)
        {
            // Requires the selection to be an AudioItem: another MediaItem type fails the cast,
            // and a null selection fails on IsPlaying.
            var selected = (AudioItem) _playerViewModel.SelectedMediaItem;
            if (!selected.IsPlaying)
            {
                // Each opening builds a fresh TagViewModel for the selected item;
                // ClosedEventHandler collapses the overlay again.
                TagView.DataContext = new TagViewModel(selected);
                TagView.Visibility = Visibility.Visible;
            }
            else
            {
                var lh = LanguageHelper.Instance;
                // Both texts are looked up by key in the "GalteDex2" section of the translation
                // helper.
                var message = lh.GetTranslation("GalteDex2", "GalteDex2.NoTaggingWhilePlaying");
                var textNoTagging = lh.GetTranslation("GalteDex2", "GalteDex2.NoTagging");
                MessageBox.Show(message, textNoTagging);
            }
        }

        private void ClosedEventHandler(object sender, EventArgs eventArgs)
        {
            TagView.Visibility = Visibility.Collapsed;
        }
    }
}
