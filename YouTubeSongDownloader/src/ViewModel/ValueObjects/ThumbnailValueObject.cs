/*
 * Holds a thumbnail's source and local addresses and its loaded image. Only the image notifies, so
 * a view bound to it updates once the image loads.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>A thumbnail's address, its local copy and the loaded image (a BitmapImage).</summary>
    public class ThumbnailValueObject : INotifyPropertyChanged
    {
        private object _image;

        /// <summary>
        /// XmlSerializer sets a stored Id after construction, replacing the fresh Guid.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        public string OriginUrl { get; set; }

        public string LocalUrl { get; set; }

        [XmlIgnore]
        public object Image
        {
            get { return _image; }
            set
            {
                _image = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Image)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
