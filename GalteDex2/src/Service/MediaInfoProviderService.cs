/*
 * Opens a file with TagLib and builds a library item from its media types and tags. A file that is
 * neither sound nor picture, or that TagLib rejects as unsupported or corrupt, yields null, while
 * other exceptions reach the caller.
 */
using System.IO;
using GalteDex2.Model;
using TagLib;

namespace GalteDex2.Service
{
    public class MediaInfoProviderService
    {
        /// <summary>
        /// Title (the file name where the tags have none), artist, album and duration read with
        /// TagLib; null for a file that holds neither sound nor picture.
        /// </summary>
        public MediaItem GetMediaInfo(FileInfo fileInfo)
        {
            try
            {
                // The using block closes the TagLib file before the item is returned.
                using (var file = TagLib.File.Create(fileInfo.FullName))
                {
                    MediaTypes types = file.Properties?.MediaTypes ?? MediaTypes.None;
                    bool audio = types.HasFlag(MediaTypes.Audio);
                    bool video = types.HasFlag(MediaTypes.Video);
                    if (!audio && !video)
                    {
                        return null;
                    }

                    // Audio plus video gives a MediaItem marked Audio_Video, and video alone gives
                    // one marked Video. Audio alone gives an AudioItem.
                    MediaItem item = video ? new MediaItem { FilterType = audio ? MediaFilterType.Audio_Video : MediaFilterType.Video } : new AudioItem();
                    item.Path = fileInfo.FullName;
                    // When the tag title is blank the name without extension is used: "Song.mp3"
                    // gives "Song".
                    item.Title = string.IsNullOrWhiteSpace(file.Tag.Title) ? Path.GetFileNameWithoutExtension(fileInfo.Name) : file.Tag.Title;
                    item.Artist = file.Tag.FirstPerformer;
                    item.Album = file.Tag.Album;
                    item.Duration = file.Properties.Duration;
                    return item;
                }
            }
            catch (UnsupportedFormatException)
            {
                return null;
            }
            catch (CorruptFileException)
            {
                return null;
            }
        }
    }
}
