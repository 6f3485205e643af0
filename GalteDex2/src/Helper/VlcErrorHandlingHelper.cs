/*
 * Raises an event carrying a playback exception to subscribers. It also supplies replacements
 * after a failure: a freshly initialized VLC player and a path to resume from.
 */
using GalteDex2.ViewModel.ViewModels;
using Meta.Vlc.Wpf;
using System;

namespace GalteDex2.Helper {
    public class VlcErrorHandlingHelper {
        public delegate void VlcExceptionEvent(object sender, Exception error);
        public event VlcExceptionEvent ErrorHandlingEvent;

        public void OnRaiseVlcExceptionEvent(Exception exception) {
            if (ErrorHandlingEvent != null) {
                ErrorHandlingEvent(this, exception);
            }
        }

        public VlcPlayer GetBackupVlcPlayer(MediaViewModel oldVM) {
            VlcPlayer backup = new VlcPlayer();
            // The player is initialized with these libVLC options, then named and rebuilt before
            // it is returned.
            backup.Initialize("LibVlc", new string[] { "-I", "--dummy-quit", "--ignore-config",
                                "--no-video-title", "--no-sub-autodetect-file" });
            backup.Name = "VlcMediaPlayer";
            backup.RebuildPlayer();

            return backup;
        }

        /// <summary>
        /// Prefers the path of the currently playing item and falls back to the first library path.
        /// </summary>
        public string GetBackupLibraryPath(MediaViewModel oldVM) {
            if (oldVM.PlayingMediaItem != null) {
                return oldVM.PlayingMediaItem.Path;
            }

            return oldVM.LibraryPaths[0];
        }
    }
}
