/*
 * Scans a list of library folders on a BackgroundWorker thread and hands the resulting media items
 * to the ScanFinished callback. Execute starts the worker. ScanLibraryOperation builds the list by
 * passing each folder's files to MediaInfoProviderService, then returns it through e.Result.
 * WorkerCompleted logs the end of the scan and forwards that list. The BackgroundWorker raises
 * RunWorkerCompleted through the synchronization context of the thread that called Execute, such
 * as a WPF dispatcher, so the callback can run there.
 */
using GalteDex2.Model;
using GalteDex2.Service;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CytaLin.Interfaces;

namespace GalteDex2.AsyncWorker {
    public class CollectMediaItemsBackgroundworker {
        public delegate void ScanFinishedEvent(List<MediaItem> items);

        public ScanFinishedEvent ScanFinished;

        private readonly ICytaLin log;
        private readonly BackgroundWorker worker;
        private readonly MediaInfoProviderService infoProvider;
        private List<MediaItem> mediaItems;
        private readonly List<string> libraries;

        public CollectMediaItemsBackgroundworker(List<string> libraries, ICytaLin log) {
            this.log = log;
            this.libraries = libraries;
            infoProvider = new MediaInfoProviderService();
            mediaItems = new List<MediaItem>();
            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = false;

            worker.DoWork += ScanLibraryOperation;
            worker.RunWorkerCompleted += WorkerCompleted;
        }

        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            log.Info("LibraryScan Finished");
            ScanFinished((List<MediaItem>)e.Result);
        }

        private void ScanLibraryOperation(object sender, DoWorkEventArgs e) {
            log.Debug("Fetching songs");
            // Each scan starts empty, so files removed since an earlier scan are not reported.
            mediaItems = new List<MediaItem>();

            foreach (var libraryPath in libraries) {
                mediaItems.AddRange(GetMediaItems(libraryPath));
            }

            // Keeps one item per Path, the first found in library order, because GroupBy keeps the
            // order of first appearance. A folder listed twice therefore yields each file once.
            if (mediaItems != null && mediaItems.Count > 0) {
                mediaItems = mediaItems.GroupBy(x => x.Path)
                               .Select(g => g.First())
                               .ToList();
            }

            e.Result = mediaItems;
        }

        private List<MediaItem> GetMediaItems(string folderPath) {
            // A missing folder is logged and contributes an empty list, so the other libraries are
            // still scanned.
            if (!Directory.Exists(folderPath)) {
                log.Error("Directory not found: " + folderPath);
                return new List<MediaItem>();
            }

            List<MediaItem> songsOnFolder = new List<MediaItem>();

            DirectoryInfo dir = new DirectoryInfo(folderPath);

            // GetFiles without options lists only the folder's top level, so subfolders are not
            // scanned. Files the provider returns null for are left out.
            FileInfo[] info = dir.GetFiles();
            for (int i = 0; i < info.Length; i++) {
                MediaItem mItem = infoProvider.GetMediaInfo(info[i]);
                if (mItem != null) {
                    songsOnFolder.Add(mItem);
                }
            }

            return songsOnFolder;
        }

        internal void Execute() {
            // RunWorkerAsync throws if this worker is still busy, so each instance runs one scan
            // at a time.
            worker.RunWorkerAsync();
        }
    }
}
