/*
 * Copies an AudioItem's title, artist and album for editing. Save writes them to the file with
 * TagLib and then onto the item.
 */
using GalteDex2.Model;

namespace GalteDex2.ViewModel.ViewModels
{
    /// <summary>Edits an audio item's title, artist and album and saves them into its file.</summary>
    public class TagViewModel
    {
        private readonly AudioItem _item;

        /// <summary>
        /// Edits stay in this view model until Save, so closing without saving leaves the item
        /// unchanged.
        /// </summary>
        public TagViewModel(AudioItem item)
        {
            _item = item;
            Title = item.Title;
            Artist = item.Artist;
            Album = item.Album;
        }

        public string Title { get; set; }

        public string Artist { get; set; }

        public string Album { get; set; }

        public void Save()
        {
            using (var file = TagLib.File.Create(_item.Path))
            {
                file.Tag.Title = Title;
                // An empty artist clears the performers instead of storing an empty name.
                file.Tag.Performers = string.IsNullOrEmpty(Artist) ? new string[0] : new[] { Artist };
                file.Tag.Album = Album;
                file.Save();
            }
            // The item is updated only after the file was saved, so a failed save keeps the list's
            // old values.
            _item.Title = Title;
            _item.Artist = Artist;
            _item.Album = Album;
        }
    }
}
