// Stand-in for Meta.Vlc.Wpf.VlcPlayer (a control rendering through libVLC, not served here): a
// plain control that keeps the media it is given and its playing position, which may be set; it
// draws a plain surface and fails, as a player does, on a file that does not exist.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Meta.Vlc.Wpf
{
    public class VlcPlayer : Control
    {
        private readonly Stopwatch _clock = new Stopwatch();
        private TimeSpan _start;

        public string LibVlcPath { get; private set; }

        public string[] Options { get; private set; }

        public string Source { get; private set; }

        public bool IsPlaying => _clock.IsRunning;

        public TimeSpan Time
        {
            get { return _start + _clock.Elapsed; }
            set
            {
                _start = value;
                if (_clock.IsRunning)
                    _clock.Restart();
                else
                    _clock.Reset();
            }
        }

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
            if (!File.Exists(path))
                throw new FileNotFoundException("The media can't be opened.", path);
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
            _start = TimeSpan.Zero;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(RenderSize));
        }
    }
}
