/*
 * Holds the user's download preferences with their defaults, which XmlSerializer leaves in place
 * for any field the stored settings lack. GenerateDefaultPostProcessOptions builds per-download
 * options from the folders, formats, resolution and overwrite choice.
 */
using System;
using LordaNia.ViewModels;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>The user's settings, stored as XML; every download takes its options from them.</summary>
    public class Settings
    {
        public LanguageViewModel Language { get; set; }

        /// <summary>
        /// The user's Music and Videos folders, read once when the settings object is made.
        /// </summary>
        public string MusicDownloadFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

        public string VideoDownloadFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);

        public AudioFormatValueObject AudioFormat { get; set; } = new AudioFormatValueObject();

        public AudioBitrateValueObject AudioBitrate { get; set; } = new AudioBitrateValueObject();

        public VideoFormatValueObject VideoFormat { get; set; } = new VideoFormatValueObject();

        public ResolutionValueObject Resolution { get; set; } = new ResolutionValueObject();

        /// <summary>
        /// Audio conversion and overwriting start on; the other switches start off.
        /// </summary>
        public bool ShouldConvertAudio { get; set; } = true;

        public bool ShouldChangeAudioBitrate { get; set; }

        public bool NormalizeMp3 { get; set; }

        public bool ShouldConvertVideo { get; set; }

        public bool ShouldScaleVideo { get; set; }

        public bool OverrideExisting { get; set; } = true;

        public bool ShowTaggingTutorial { get; set; } = true;

        /// <summary>New options from the settings for each download, so changing them changes no setting.</summary>
        public PostProcessValueObject GenerateDefaultPostProcessOptions()
        {
            // Always targets music only. SpecificFormatIndex stays -1 and UseAudioFormat stays
            // false, and the bitrate, normalisation, conversion and scaling switches are not
            // copied into the options.
            return new PostProcessValueObject
            {
                TargetMedia = PostProcessValueObject.Target.Music,
                AudioFormat = new AudioFormatValueObject { Format = AudioFormat.Format },
                VideoFormat = new VideoFormatValueObject { Format = VideoFormat.Format },
                Resolution = new ResolutionValueObject { Resolution = Resolution.Resolution },
                AudioTargetLocation = MusicDownloadFolder,
                VideoTargetLocation = VideoDownloadFolder,
                OverrideExisting = OverrideExisting
            };
        }
    }
}
