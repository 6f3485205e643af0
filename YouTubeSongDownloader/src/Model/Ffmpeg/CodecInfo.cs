namespace YouTubeSongDownloader.Model.Ffmpeg
{
    /// <summary>The formats the downloader writes, with ffmpeg's encoder and the file extension of each.</summary>
    public class CodecInfo
    {
        /// <summary>
        /// Unknown is 0, the value of an unset field. Every lookup below sends it to its default
        /// case.
        /// </summary>
        public enum VideoFormatType
        {
            Unknown = 0,
            Mp4,
            Webm,
            Mkv,
            Avi,
            Flv
        }

        public enum AudioFormatType
        {
            Unknown = 0,
            Mp3,
            Aac,
            Opus,
            Vorbis,
            Flac,
            Wav
        }

        /// <summary>
        /// Mp4, Mkv and Unknown all fall to libx264.
        /// </summary>
        public static string GetVideoEncoder(VideoFormatType format)
        {
            switch (format)
            {
                case VideoFormatType.Webm: return "libvpx";
                case VideoFormatType.Avi: return "mpeg4";
                case VideoFormatType.Flv: return "flv";
                default: return "libx264";
            }
        }

        /// <summary>
        /// Mp3 and Unknown both get libmp3lame.
        /// </summary>
        public static string GetAudioEncoder(AudioFormatType format)
        {
            switch (format)
            {
                case AudioFormatType.Aac: return "aac";
                case AudioFormatType.Opus: return "libopus";
                case AudioFormatType.Vorbis: return "libvorbis";
                case AudioFormatType.Flac: return "flac";
                // 16-bit little-endian PCM.
                case AudioFormatType.Wav: return "pcm_s16le";
                default: return "libmp3lame";
            }
        }

        public static string GetAudioExtension(AudioFormatType format)
        {
            switch (format)
            {
                case AudioFormatType.Aac: return "m4a";
                case AudioFormatType.Opus: return "opus";
                case AudioFormatType.Vorbis: return "ogg";
                case AudioFormatType.Flac: return "flac";
                case AudioFormatType.Wav: return "wav";
                default: return "mp3";
            }
        }

        /// <summary>The format of an audio codec as ffmpeg or youtube-dl name it (mp4a.40.2 is AAC).</summary>
        public static AudioFormatType GetAudioFormat(string codec)
        {
            // Null becomes empty and gives Unknown. Matching is by prefix, so "mp4a.40.2" gives
            // Aac and "pcm_s16le" gives Wav.
            codec = (codec ?? string.Empty).ToLowerInvariant();
            if (codec.StartsWith("mp3")) return AudioFormatType.Mp3;
            if (codec.StartsWith("aac") || codec.StartsWith("mp4a")) return AudioFormatType.Aac;
            if (codec.StartsWith("opus")) return AudioFormatType.Opus;
            if (codec.StartsWith("vorbis")) return AudioFormatType.Vorbis;
            if (codec.StartsWith("flac")) return AudioFormatType.Flac;
            if (codec.StartsWith("pcm")) return AudioFormatType.Wav;
            return AudioFormatType.Unknown;
        }
    }
}
