/*
 * Kinds of media a filter selects: audio, video or both.
 */
namespace GalteDex2.Model {
    public enum MediaFilterType {
        Audio,
        Video,
        Audio_Video,
    }
}
