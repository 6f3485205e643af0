namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>What one download is to give: its media, formats and where the files go.</summary>
    public class PostProcessValueObject
    {
        public enum Target
        {
            Music,
            Video,
            MusicAndVideo
        }

        public Target TargetMedia { get; set; }

        /// <summary>The index of the format to download; -1 lets the best one be chosen.</summary>
        public int SpecificFormatIndex { get; set; } = -1;

        public AudioFormatValueObject AudioFormat { get; set; }

        /// <summary>Whether a converted video takes its audio in AudioFormat.</summary>
        public bool UseAudioFormat { get; set; }

        public VideoFormatValueObject VideoFormat { get; set; }

        public ResolutionValueObject Resolution { get; set; }

        public string AudioTargetLocation { get; set; }

        public string VideoTargetLocation { get; set; }

        public bool OverrideExisting { get; set; }
    }
}
