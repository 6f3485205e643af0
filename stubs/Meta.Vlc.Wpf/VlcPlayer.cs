// Stand-in for Meta.Vlc.Wpf.VlcPlayer (a control rendering through libVLC, not served here): a
// plain control that keeps the media it is given and its playing position; it renders nothing.
using System;
using System.Diagnostics;
using System.Windows.Controls;

namespace Meta.Vlc.Wpf
{
    public class VlcPlayer : Control
    {
        private readonly Stopwatch _clock = new Stopwatch();

        public string LibVlcPath { get; private set; }

        public string[] Options { get; private set; }

        public string Source { get; private set; }

        public bool IsPlaying => _clock.IsRunning;

        public TimeSpan Time => _clock.Elapsed;

        public void Initialize(string libVlcPath, string[] options)
        {
            LibVlcPath = libVlcPath;
            Options = options;
        }

        /// <summary>Starts over with no media.</summary>
        public void RebuildPlayer()
        {
            Stop();
            Source = null;
        }

        public void LoadMedia(string path)
        {
            Stop();
            Source = path;
        }

        public void Play()
        {
            _clock.Start();
        }

        public void Stop()
        {
            _clock.Reset();
        }
    }
}
