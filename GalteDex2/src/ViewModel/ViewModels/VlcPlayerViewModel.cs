/*
 * Loads a file into the VLC player, starts it and then polls the player's time every 200 ms. While
 * the player plays, each tick passes that time on through positionProvider.
 */
using System;
using System.Windows.Threading;
using GalteDex2.Helper;
using Meta.Vlc.Wpf;

namespace GalteDex2.ViewModel.ViewModels
{
    /// <summary>Plays a file through the player and reports its position while it plays.</summary>
    public class VlcPlayerViewModel
    {
        public MediaPositionProvider positionProvider = new MediaPositionProvider();

        private readonly VlcPlayer _player;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread. It is started on the first load and never
        /// stopped here.
        /// </summary>
        private readonly DispatcherTimer _positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };

        public VlcPlayerViewModel(VlcPlayer player)
        {
            _player = player;
            _positionTimer.Tick += (sender, e) =>
            {
                // A paused or stopped player produces no position events.
                if (_player.IsPlaying)
                {
                    positionProvider.OnRaiseUpdateEvent(_player.Time);
                }
            };
        }

        public void LoadMedia(string path)
        {
            _player.LoadMedia(path);
            _player.Play();
            _positionTimer.Start();
        }
    }
}
