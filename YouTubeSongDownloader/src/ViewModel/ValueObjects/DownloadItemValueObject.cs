/*
 * Holds the state of one download list entry for the view. Each state setter raises
 * PropertyChanged under its own name through CallerMemberName, so bound views follow step, status,
 * files and errors as they change. SongValueObject and PostProcessValueObject are plain properties
 * that raise no notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AbDownloader.Core;
using PrideTia.Model.DataTransferObjects;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>
    /// One entry of the download list: the song, its options, its step and outcome. The running
    /// downloads and converter are left out of the stored list; DownloadItemId stays to find the
    /// download again.
    /// </summary>
    public class DownloadItemValueObject : INotifyPropertyChanged
    {
        /// <summary>
        /// A new item starts at PreProcessing, the enum's default value.
        /// </summary>
        public enum Step
        {
            PreProcessing,
            Downloading,
            PostProcessing,
            Finished
        }

        private Step _processStep;
        private string _status;
        private bool _hasError;
        private string _errorDetail;
        /// <summary>
        /// Starts empty, so FinalFiles is not null unless something sets it to null.
        /// </summary>
        private List<string> _finalFiles = new List<string>();
        private Guid _downloadItemId;

        public SongValueObject SongValueObject { get; set; }

        public PostProcessValueObject PostProcessValueObject { get; set; }

        public Step ProcessStep
        {
            get { return _processStep; }
            set { _processStep = value; OnPropertyChanged(); }
        }

        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged(); }
        }

        public List<string> FinalFiles
        {
            get { return _finalFiles; }
            set { _finalFiles = value; OnPropertyChanged(); }
        }

        public bool HasError
        {
            get { return _hasError; }
            set { _hasError = value; OnPropertyChanged(); }
        }

        public string ErrorDetail
        {
            get { return _errorDetail; }
            set { _errorDetail = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// While a live download is attached, its own ID wins and the stored value is ignored.
        /// After loading from XML, and before DownloadItem is set, the stored value is returned.
        /// Saving reads this getter, so a live download's ID is the one written.
        /// </summary>
        public Guid DownloadItemId
        {
            get { return DownloadItem?.DownloadData.ID ?? _downloadItemId; }
            set { _downloadItemId = value; }
        }

        [XmlIgnore]
        public IDownloadItem DownloadItem { get; set; }

        /// <summary>
        /// One tuple per file the item downloads: the download, its format and that file's own
        /// options.
        /// </summary>
        [XmlIgnore]
        public List<Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>> Downloads { get; } = new List<Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>>();

        /// <summary>The converter running for the item (an FfmpegWrapper).</summary>
        [XmlIgnore]
        public object ConversionItem { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
