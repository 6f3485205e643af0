using System.Collections.Generic;
using PrideTia.Model.Api;

namespace PrideTia.Model.DataTransferObjects
{
    /// <summary>
    /// One video. A searcher fills only the listing's fields and leaves it shallow; youtube-dl's
    /// full answer adds the formats and the best-format indexes (-1 where none fits).
    /// </summary>
    public class Result
    {
        public string Extractor { get; set; }
        public string Title { get; set; }
        public string Duration { get; set; }
        public string WebpageUrl { get; set; }
        public List<string> Thumbnails { get; set; } = new List<string>();
        public PlatformTypeObject platformType { get; set; }
        public bool isPlayListItem { get; set; }
        public bool IsShallow { get; set; } = true;
        public List<Format> Formats { get; set; } = new List<Format>();
        public int BestVideoFormat { get; set; } = -1;
        public int BestVideoFormatWithAudio { get; set; } = -1;
        public int BestAudioFormat { get; set; } = -1;
        public int BestAudioFormatWithSmallestVideo { get; set; } = -1;
    }
}
