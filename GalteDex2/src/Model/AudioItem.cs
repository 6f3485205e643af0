namespace GalteDex2.Model {
    /// <summary>A sound-only file; only these get their tags edited.</summary>
    public class AudioItem : MediaItem {
        public AudioItem() {
            FilterType = MediaFilterType.Audio;
        }
    }
}
