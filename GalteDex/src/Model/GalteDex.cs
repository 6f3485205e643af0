/*
 * Plays one audio source at a time through a CSCore WASAPI output. Load either picks a codec for a
 * song file or takes a ready wave source. It then tears down the previous output and builds a new
 * one bound to the current source, and Play starts, pauses or resumes that output. Position and
 * length are whole seconds read from the source. Volume is exposed as 0–100 and kept in a field so
 * it carries over when the output is rebuilt. The output's Stopped event is forwarded as
 * OnPlaybackStopped, and Dispose releases both the output and the source.
 */
using System;
using System.IO;
using AbLog;
using AbLog.Interfaces;
using CSCore;
using CSCore.CoreAudioAPI;
using CSCore.Codecs;

using Recordify.Core.Player.Delegates;
using Recordify.Core.Commons.Models;
using CSCore.SoundOut;

namespace GalteDex.Model
{
    public class GalteDex : IDisposable
    {
        #region Variables

        private Song _song;
        private WasapiOut _soundOut;
        private IWaveSource _soundSource;
        private IAbLog _log;
        /// <summary>
        /// Volume on a 0.0–1.0 scale, starting at 1.0, kept so each new output starts at the last
        /// level that was set.
        /// </summary>
        private float _volume;

        #endregion

        #region Properties

        public Song Song => _song;
        public bool IsLoaded => _song != null;
        /// <summary>
        /// Whole seconds rounded by Convert.ToInt32, so 90.6 s reads as 91. It reads 0 before a
        /// source exists, and setting it then does nothing.
        /// </summary>
        public int SongPosition
        {
            get => _soundSource != null
                ? Convert.ToInt32(_soundSource.GetPosition().TotalSeconds)
                : 0;
            set => _soundSource?.SetPosition(TimeSpan.FromSeconds(value));
        }
        public int SongLength => _soundSource != null
                ? Convert.ToInt32(_soundSource.GetLength().TotalSeconds)
                : 0;

        #endregion

        #region Events

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event PlaybackStoppedDelegate OnPlaybackStopped = e => { };

        #endregion

        #region Constructors

        public GalteDex()
        {
            _log = Log.Instance;
            _volume = 1.0f;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Null songs and missing files are logged and return early, leaving the current output and
        /// source untouched. After the file check, the old output and source are torn down before
        /// decoding. A codec failure therefore leaves no output or source, and Play then throws.
        /// </summary>
        public void Load(Song song)
        {
            if (song == null)
            {
                _log?.Error($"Received null song.");
                return;
            }
            if (!File.Exists(song.FilePath))
            {
                _log?.Error($"Received invalid file. Path was: {(string.IsNullOrWhiteSpace(song.FilePath) ? "null" : song.FilePath)}");
                return;
            }

            _song = song;
            // The output is stopped and disposed before its source, so it no longer reads from a
            // source that is about to be released.
            DisposeSoundOut();
            _soundSource?.Dispose();
            _soundSource = null;

            try
            {
                _soundSource = CodecFactory.Instance.GetCodec(song.FilePath);
            }
            catch (CSCore.MediaFoundation.MediaFoundationException e)
            {
                _log?.Error($"Error when trying to determine codec. FilePath: {song.FilePath}", e);
                return;
            }
            catch (Exception ex)
            {
                _log?.Error($"Error when trying to determine codec. FilePath: {song.FilePath}", ex);
                return;
            }
            if (_soundSource == null)
            {
                _log?.Error($"_soundSource was null.");
                return;
            }

            InitializeSoundOut();
        }
        /// <summary>
        /// Unhooks Stopped before calling Stop so that replacing the output does not raise
        /// OnPlaybackStopped. The output is then disposed and released.
        /// </summary>
        private void DisposeSoundOut()
        {
            if (_soundOut != null)
            {
                if (_soundOut.PlaybackState == PlaybackState.Playing)
                    _soundOut.Pause();

                _soundOut.Stopped -= _soundOut_Stopped;
                _soundOut.Stop();
                _soundOut.Dispose();
                _soundOut = null;
            }
        }
        /// <summary>
        /// The device is set before Initialize binds the output to _soundSource, and the stored
        /// volume is applied only after that. With no device given, the output keeps the device it
        /// chose when it was created.
        /// </summary>
        private void InitializeSoundOut(MMDevice mmDevice = null)
        {
            _soundOut = GetSoundOut();
            if (mmDevice != null)
                _soundOut.Device = mmDevice;
            _soundOut.Stopped += _soundOut_Stopped;
            _soundOut.Initialize(_soundSource);
            _soundOut.Volume = _volume;
        }
        /// <summary>
        /// Takes over the given source, which Dispose later releases, and binds a new output on the
        /// given device to it.
        /// </summary>
        public void Load(IWaveSource soundSource, MMDevice mmDevice)
        {
            DisposeSoundOut();

            _soundSource = soundSource;
            InitializeSoundOut(mmDevice);
        }
        /// <summary>
        /// Rebuilds the output on the given device for the source already held in _soundSource.
        /// </summary>
        public void Load(Stream soundSource, MMDevice mmDevice)
        {
            DisposeSoundOut();

            InitializeSoundOut(mmDevice);
        }

        /// <summary>
        /// Copies the error flag and the exception from CSCore's stopped args into the Recordify
        /// args type that listeners receive.
        /// </summary>
        private void _soundOut_Stopped(object sender, CSCore.SoundOut.PlaybackStoppedEventArgs e)
        {
            OnPlaybackStopped(new Recordify.Core.Player.Delegates.PlaybackStoppedEventArgs()
            {
                HasError = e.HasError,
                Exception = e.Exception
            });
        }

        /// <summary>
        /// Works as a toggle: a playing output is paused, a paused one is resumed and a stopped one
        /// is started. Both checks throw until a Load has produced a source and an output.
        /// </summary>
        public void Play(bool loop = false)
        {
            if (_soundSource == null)
                throw new InvalidOperationException($"Call {nameof(Load)}() before playing.");

            if (_soundOut == null)
                throw new InvalidOperationException($"Call {nameof(Load)}() before playing.");

            switch (_soundOut.PlaybackState)
            {
                case PlaybackState.Paused:
                    _soundOut.Resume();
                    break;
                case PlaybackState.Playing:
                    _soundOut.Pause();
                    break;
                case PlaybackState.Stopped:
                    _soundOut.Play();
                    break;
            }
        }

        private WasapiOut GetSoundOut()
        {
            return new WasapiOut();
        }

        /// <summary>
        /// Runs the same teardown as DisposeSoundOut and then releases the source. Both fields are
        /// set to null, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_soundOut != null)
            {
                if (_soundOut.PlaybackState == PlaybackState.Playing)
                    _soundOut.Pause();

                _soundOut.Stopped -= _soundOut_Stopped;
                _soundOut.Stop();
                _soundOut.Dispose();
                _soundOut = null;
            }
            if (_soundSource != null)
            {
                _soundSource.Dispose();
                _soundSource = null;
            }
        }
        /// <summary>
        /// A 0–100 view of the 0.0–1.0 output volume, truncated and clamped. Setting 150 stores
        /// 1.0, which reads back as 100, and an output at 0.555 reads as 55. Without an output, it
        /// reports the stored level.
        /// </summary>
        public int Volume
        {
            get => _soundOut != null
                ? Math.Min(100, Math.Max((int)(_soundOut.Volume * 100), 0))
                : Math.Min(100, Math.Max((int)(_volume * 100), 0));
            set
            {
                _volume = Math.Min(1.0f, Math.Max(value / 100.0f, 0.0f));
                // The stored value is also applied at the next InitializeSoundOut.
                if (_soundOut != null)
                {
                    _soundOut.Volume = Math.Min(1.0f, Math.Max(value / 100.0f, 0.0f));
                }
            }
        }

        #endregion
    }
}
