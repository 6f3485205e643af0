namespace PrideTia.Model.DataTransferObjects
{
    /// <summary>
    /// One downloadable source of a video as youtube-dl lists it. Numbers are kept as the text
    /// youtube-dl gave (empty where it gave none); codecs are "none" for a missing track.
    /// </summary>
    public class Format
    {
        public string Url { get; set; }
        public string Extension { get; set; }
        public string ContainerFormat { get; set; }
        public string VideoCodec { get; set; }
        public string AudioCodec { get; set; }
        public bool HasVideoTrack { get; set; }
        public bool HasAudioTrack { get; set; }
        public string VideoWidth { get; set; }
        public string VideoHeight { get; set; }
        public string VideoBitRate { get; set; }
        public string AudioBitRate { get; set; }
        public string BitRate { get; set; }
        public string FramesPerSeconds { get; set; }
        public string AudioSamplingRate { get; set; }
    }
}
