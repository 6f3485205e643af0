/*
 * Validates library paths, scans them in the background and raises OnItemsLoaded with the found
 * items in an ObservableCollection. GetMediaItemsAsync resolves each entry to an existing
 * directory and hands the list to a new CollectMediaItemsBackgroundworker, whose ScanFinished
 * callback is ItemsLoaded. isSynching is set before the scan starts and cleared in ItemsLoaded, so
 * further calls return early until the scan completes.
 */
using GalteDex2.AsyncWorker;
using GalteDex2.Model;
using GalteDex2.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace GalteDex2.Helper {
    public class MediaProviderHelper {

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check when nobody
        /// subscribes.
        /// </summary>
        public event Action<ObservableCollection<MediaItem>> OnItemsLoaded = (ObservableCollection<MediaItem> e) => { };

        private readonly MediaInfoProviderService infoProvider;
        private bool isSynching;
        public ObservableCollection<MediaItem> MediaItems { get; set; }
        private List<string> _libraryDirectories;

        private CollectMediaItemsBackgroundworker bgworker;

        public MediaProviderHelper() {
            isSynching = false;
            infoProvider = new MediaInfoProviderService();
            MediaItems = new ObservableCollection<MediaItem>();
            _libraryDirectories = new List<string>();
        }

        public void GetMediaItemsAsync(string[] libraryDirectories) {
            // A non-empty list from an earlier call is replaced rather than cleared. A worker
            // still holding the old list therefore does not see it change.
            if (_libraryDirectories != null && _libraryDirectories.Count > 0) {
                _libraryDirectories = new List<string>();
            }

            if (isSynching) {
                return;
            }

            if (libraryDirectories == null || libraryDirectories.Length == 0) {
                CytaLin.Logging.Log.Instance.Error("Choose a valid library directory before loading songs.");
                return;
            }

            foreach (string libraryDirectory in libraryDirectories) {
                string libPath = "";
                CytaLin.Logging.Log.Instance.Debug("Fetching songs async... Directory: " + libraryDirectory);
                // A file path stands for its containing folder, so passing a media file scans the
                // folder it sits in. Entries whose folder does not exist are logged and skipped.
                if (File.Exists(libraryDirectory)) {
                    libPath = Path.GetDirectoryName(libraryDirectory);
                }
                else {
                    libPath = libraryDirectory;
                }

                if (!Directory.Exists(libPath)) {
                    CytaLin.Logging.Log.Instance.Error(string.Format("The directory \"{0}\" doesn't exist.", libPath));
                    continue;
                }
                _libraryDirectories.Add(libPath);
            }

            // The scan starts even if every entry was skipped. The worker then reports an empty
            // list, which still clears isSynching.
            isSynching = true;

            bgworker = new CollectMediaItemsBackgroundworker(_libraryDirectories, CytaLin.Logging.Log.Instance) {
                ScanFinished = ItemsLoaded
            };
            bgworker.Execute();
        }

        private void ItemsLoaded(List<MediaItem> items) {
            isSynching = false;

            OnItemsLoaded(new ObservableCollection<MediaItem>(items));
        }

        private MediaItem GetMediaItem(string filePath) {
            if (!File.Exists(filePath)) {
                throw new FileNotFoundException("File does not exist");
            }

            FileInfo fileInfo = new FileInfo(filePath);

            return infoProvider.GetMediaInfo(fileInfo);
        }
    }
}
