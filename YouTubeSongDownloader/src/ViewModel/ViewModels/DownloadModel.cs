/*
 * Runs each requested song through a download pipeline and saves the queue between sessions.
 * StartDownloadProcess adds a DownloadItemValueObject to Downloads and resolves its formats,
 * parsing the page with youtube-dl when the stored result is shallow. It then picks one or two
 * formats and queues their transfers on the shared DownloadManager. When a transfer stops in the
 * Finished state, ItemOnStopped finds the matching item by ID, and PostProcessing combines,
 * converts or extracts media with ffmpeg, copies the results to the target folders and deletes the
 * intermediates. FetchModel must run before any download so that the shared manager exists, and
 * StoreModel writes the list and the manager state back to the app storage folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using AbCommons.Helper;
using AbDownloader.ContainerParser;
using AbDownloader.Core;
using AbDownloader.Data;
using AbDownloader.ProtocolHandler;
using AbFileSystem.Util;
using AlbeLix.Helper;
using CytaLin.Logging;
using AbNormalize;
using AbNormalize.ViewModel.Vo;
using PrideTia.Model;
using PrideTia.Model.DataTransferObjects;
using KKCore.Model.Api;
using YouTubeSongDownloader.Model.Ffmpeg;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using ZetaLongPaths;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
  /// <summary>
  /// Exposes Downloads (items in progress or restored) and DownloadList as observable collections
  /// for binding. Every pipeline step reads settings and the error model through
  /// MainViewModel.Instance.
  /// </summary>
  public class DownloadModel : INotifyPropertyChanged
  {
    /// <summary>
    /// File in the storage folder that holds the serialized Downloads collection;
    /// FetchDownloadModel reads it and StoreDownloadModel writes it.
    /// </summary>
    private const string DownloadListFileName = "DownloadList.xml";
    /// <summary>
    /// Language resource keys for the status text set on an item before parsing and before copying
    /// results.
    /// </summary>
    private const string StatusPreParse = "YouTubeSongDownloader.Download.Status.Pre.Parse";
    private const string StatusPostCopy = "YouTubeSongDownloader.Download.Status.Post.CopyFile";
    /// <summary>
    /// A single format whose URL ends with this suffix is fetched as a playlist container through
    /// M3U8Parser rather than as one file.
    /// </summary>
    private const string ContainerFormatM3U8 = ".m3u8";

    /// <summary>
    /// Folder names under the storage path for thumbnails and in-progress downloads;
    /// FetchDownloadManager also checks the cache paths against them.
    /// </summary>
    private const string ThumbnailFolder = "Thumbnail Cache";
    private const string DownloadCacheFolderName = "Download Cache";

    /// <summary>
    /// Target file for DownloadStateSerializer when the manager is stored.
    /// </summary>
    private const string DownloadStateFileName = "DownloadState.xml";
    
    /// <summary>
    /// Shared queue that every transfer is added to. It stays null until FetchModel has run, so
    /// Downloading and RemoveDownloadItem depend on that call having happened first.
    /// </summary>
    private DownloadManager _downloadManager;
    private ObservableCollection<DownloadItemValueObject> _downloads;
    private ObservableCollection<SongValueObject> _downloadList;

    /// <summary>
    /// Each path is recomputed on every access from the app's storage folder, so it follows
    /// MainViewModel.Instance.AppInformation.
    /// </summary>
    private static string DownloadListPath => ZlpPathHelper.Combine(XmlModelStorer.GetStoragePath(MainViewModel.Instance.AppInformation), DownloadListFileName);
    internal static string DownloadCacheFolder => ZlpPathHelper.Combine(XmlModelStorer.GetStoragePath(MainViewModel.Instance.AppInformation), DownloadCacheFolderName);
    internal static string ThumbnailPath => ZlpPathHelper.Combine(XmlModelStorer.GetStoragePath(MainViewModel.Instance.AppInformation), ThumbnailFolder);
    private static string DownloadStatePath => ZlpPathHelper.Combine(XmlModelStorer.GetStoragePath(MainViewModel.Instance.AppInformation), DownloadStateFileName);
    
    /// <summary>
    /// Both collections start empty; only FetchModel restores entries.
    /// </summary>
    public DownloadModel()
    {
      Downloads = new ObservableCollection<DownloadItemValueObject>();
      DownloadList = new ObservableCollection<SongValueObject>();
    }
    
    /// <summary>
    /// Runs as async void, so callers are not told when or whether the work ends. The item is added
    /// to Downloads before preprocessing so it shows at once. When no format is found, Downloading
    /// returns without queuing anything and the item stays in the Downloading step.
    /// </summary>
    public async void StartDownloadProcess(SongValueObject song, PostProcessValueObject options)
    {
      song.DownloadTriggert = true;
      // A null options argument falls back to the default post-process options from settings.
      DownloadItemValueObject item = new DownloadItemValueObject()
      {
        SongValueObject = song,
        PostProcessValueObject = options ?? MainViewModel.Instance.Settings.
          GenerateDefaultPostProcessOptions()
      };
      
      Downloads.Add(item);
      
      item.ProcessStep = DownloadItemValueObject.Step.PreProcessing;
      List<Format> formats = await PreProcess(item);

      item.ProcessStep = DownloadItemValueObject.Step.Downloading;
      Downloading(item, formats);
    }

    /// <summary>
    /// Called from ItemOnStopped once the transfer has finished. The step moves to Finished only
    /// after PostProcessing completes, and any exception PostProcessing rethrows leaves this async
    /// void method.
    /// </summary>
    private async void ContinueDownloadProcess(DownloadItemValueObject item)
    {
      item.ProcessStep = DownloadItemValueObject.Step.PostProcessing;
      await PostProcessing(item);
      item.ProcessStep = DownloadItemValueObject.Step.Finished;
    }

    /// <summary>
    /// Builds two lists: files to copy to the target folders, and intermediate files to remove
    /// after conversion. Video is handled first, then audio, so with MusicAndVideo both lists can
    /// hold entries from either branch.
    /// </summary>
    private async Task PostProcessing(DownloadItemValueObject item)
    {
      try
      {
        List<string> filesToTransfer = new List<string>();
        List<string> filesToDelete = new List<string>();
        
        // Without a downloaded video track there is no video to deliver.
        if ((item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.Video ||
            item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.MusicAndVideo) &&
            GetVideoFromDownloadItemValueObject(item) != null)
        {
          string videoFile = GetVideoFromDownloadItemValueObject(item).Item1.DownloadData.FileDestination;
          // Combining is needed when more than one file was downloaded and one of them has video
          // but no audio track.
          bool shouldCombine = VideoAndAudioHasToBeCombined(item);
          
          // Example: a VideoFormat extension of mp4 and a downloaded song.webm compare .MP4
          // against .WEBM, so the video is converted.
          bool shouldConvert = VideoHasToBeConverted(item, videoFile);
          
          if(shouldCombine || shouldConvert)
          {
            // The ffmpeg output replaces the source video, and for a combine also the separate
            // audio file, so both are queued for deletion.
            filesToDelete.Add(videoFile);
            if (shouldCombine)
            {
              filesToDelete.Add(GetAudioFromDownloadItemValueObject(item));
            }
            // Conversion runs on the thread pool; for a combine, ConvertVideo also receives the
            // separate audio file.
            videoFile = await Task.Run(() => ConvertVideo(item, shouldCombine));
          }
          
          if(!string.IsNullOrWhiteSpace(videoFile)) filesToTransfer.Add(videoFile);
        }

        if (item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.Music ||
            item.PostProcessValueObject.TargetMedia == PostProcessValueObject.Target.MusicAndVideo)
        {
          string audioFile = string.Empty;
          
          // When no audio-only file was downloaded, the audio track is extracted from the video
          // file. ExtractAudioFromVideo returns null on an ffmpeg failure, and
          // AudioHasToBeConverted treats null as nothing to convert.
          if (AudioHasToBeStripped(item))
          {
            audioFile = await Task.Run(() => ExtractAudioFromVideo(item));
          }
          else
          {
            audioFile = GetAudioFromDownloadItemValueObject(item);
          }

          if (AudioHasToBeConverted(item, audioFile))
          {
            // The unconverted file becomes an intermediate and is deleted below.
            filesToDelete.Add(audioFile);
            audioFile = await Task.Run(() => ConvertAudio(item, audioFile));
          }

          if (!string.IsNullOrWhiteSpace(audioFile)) filesToTransfer.Add(audioFile);
        }

        item.Status = ViewHelper.GetLanguageResourceString(StatusPostCopy);
        item.FinalFiles = new List<string>();
        // Each successful copy appends its destination to FinalFiles, so FinalFiles.Last() below
        // is the file just copied. A failed copy is skipped here and reported by TransferFile.
        foreach (string file in filesToTransfer)
        {
          if (TransferFile(item, file))
          {
            if (MainViewModel.Instance.Settings.NormalizeMp3)
            {
              await Api.NormalizeFile(new StatusVo(), item.FinalFiles.Last());
            }
          }
        }

        // Deletes every downloaded cache file, every source just copied and every replaced
        // intermediate. Union drops paths that appear in more than one list, and a failed delete
        // is only logged, so the remaining files are still tried.
        foreach (string file in GetFileLocations(item).Union(filesToTransfer).Union(filesToDelete))
        {
          try
          {
            if(ZlpIOHelper.FileExists(file))
              ZlpIOHelper.DeleteFile(file);
          }
          catch (Exception e)
          {
            Log.Instance.Error("Could not delete file.", e);
          }
        }
      }
      catch (FfmpegWrapperException ex)
      {
        // Only the not-enough-space ffmpeg error becomes a user-facing error; any other ffmpeg
        // error is rethrown to ContinueDownloadProcess.
        if (ex.Error == FfmpegError.NotEnoughSpace)
        {
          MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium,
            ErrorValueReason.NotEnoughSpace));
        }
        else
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Each new wrapper reads the audio bitrate from settings, so a settings change applies to the
    /// next conversion.
    /// </summary>
    private FfmpegWrapper CreateFfmpegWrapper()
    {
      return new FfmpegWrapper((int) MainViewModel.Instance.Settings.AudioBitrate.Bitrate);
    }

    /// <summary>
    /// Writes the merged output next to the video file, under a free name that keeps the video's
    /// extension.
    /// </summary>
    private string CombineAudioAndVideo(
      DownloadItemValueObject item)
    {
      FfmpegWrapper ffmpegWrapper = CreateFfmpegWrapper();
      string videoLocation = GetVideoFromDownloadItemValueObject(item).Item1.DownloadData.FileDestination;
      string fileName = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(videoLocation), 
        ZlpPathHelper.GetFileNameWithoutExtension(videoLocation), ZlpPathHelper.GetExtension(videoLocation));
      string audioLocation = GetAudioFromDownloadItemValueObject(item);
      
      fileName = ffmpegWrapper.CombineAudioAndVideo(videoLocation, audioLocation, fileName);
      
      return fileName;
    }

    /// <summary>
    /// Re-encodes the first download that has a video track, optionally muxing in the separate
    /// audio file. The audio format is passed on only when UseAudioFormat is set. The output keeps
    /// the source extension unless ShouldConvertVideo is on, and the wrapper is stored on the item
    /// as its ConversionItem.
    /// </summary>
    private string ConvertVideo(DownloadItemValueObject item, bool combineAudioAndVideo = false)
    {
      var videoFormat = GetVideoFromDownloadItemValueObject(item);
      var audioFormat = item.PostProcessValueObject.AudioFormat;
      string audioFile = null;
      if (!item.PostProcessValueObject.UseAudioFormat)
      {
        audioFormat = null;
      }
      if(combineAudioAndVideo)
      {
        audioFile = GetAudioFromDownloadItemValueObject(item);
      }
      
      string videoLocation = videoFormat.Item1.DownloadData.FileDestination;
      Format withVideoTrack = videoFormat.Item2;
      VideoFormatValueObject videoOptions = item.PostProcessValueObject.VideoFormat;
      var fileExtension = MainViewModel.Instance.Settings.ShouldConvertVideo 
        ? $".{item.PostProcessValueObject.VideoFormat.FileExtension}" 
        : ZlpPathHelper.GetExtension(videoLocation);
      string fileName = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(videoLocation),
        ZlpPathHelper.GetFileNameWithoutExtension(videoLocation), fileExtension);

      FfmpegWrapper wrapper = CreateFfmpegWrapper();
      item.ConversionItem = wrapper;

      int resolution = 0;
      // An unparsable VideoHeight leaves resolution at 0, which differs from any nonzero target
      // height.
      if (!int.TryParse(withVideoTrack.VideoHeight, out resolution))
        resolution = 0;
      int targetResolution = item.PostProcessValueObject.Resolution.Height;

      // Example: a 1080 source with a 720 target and ShouldScaleVideo on passes 720. With equal
      // heights, or with scaling off, 0 is passed instead.
      if (MainViewModel.Instance.Settings.ShouldScaleVideo && resolution != targetResolution)
      {
        fileName = wrapper.ConvertVideo(fileName, videoOptions.Format, videoLocation, audioFormat?.Format, audioFile,
          targetResolution);
      }
      else
      {
        fileName = wrapper.ConvertVideo(fileName, videoOptions.Format, videoLocation, audioFormat?.Format, audioFile,
          0);
      }

      return fileName;
    }

    /// <summary>
    /// Compares only the extensions, ignoring case; settings such as ShouldConvertVideo are not
    /// consulted here.
    /// </summary>
    private bool VideoHasToBeConverted(DownloadItemValueObject item, string videoFileFullPath)
    {
      bool sameFormat = $".{item?.PostProcessValueObject?.VideoFormat?.FileExtension?.ToUpperInvariant()}" == ZlpPathHelper.GetExtension(videoFileFullPath)?.ToUpperInvariant();
      return !sameFormat;
    }
    
    /// <summary>
    /// Output goes next to the source, under a free name with the target audio extension.
    /// </summary>
    private string ConvertAudio(DownloadItemValueObject item, string audioLocation)
    {
      FfmpegWrapper wrapper = CreateFfmpegWrapper();
      item.ConversionItem = wrapper;

      string fileName = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(audioLocation),
        ZlpPathHelper.GetFileNameWithoutExtension(audioLocation), "." + item.PostProcessValueObject.AudioFormat.FileExtension);
      
      fileName = wrapper.ConvertAudio(audioLocation, fileName, item.PostProcessValueObject.AudioFormat.Format);
      
      return fileName;
    }

    /// <summary>
    /// Returns true only when ShouldConvertAudio is on and either the extension differs (ignoring
    /// case) or, with ShouldChangeAudioBitrate on, the bitrate ffmpeg reads from the file differs
    /// from the configured one. Example: target mp3 and song.m4a compare .MP3 against .M4A, so
    /// conversion is needed. A null path returns false before ffmpeg is called.
    /// </summary>
    private bool AudioHasToBeConverted(DownloadItemValueObject item, string audioFileFullPath)
    {
      if (audioFileFullPath == null) return false;
      bool sameFormat = $".{item?.PostProcessValueObject?.AudioFormat?.FileExtension?.ToUpperInvariant()}" == ZlpPathHelper.GetExtension(audioFileFullPath)?.ToUpperInvariant();
      FfmpegWrapper.MediaFileMetaInformation metadata = CreateFfmpegWrapper().GetVideoMetadata(audioFileFullPath);
      bool sameBitrate = MainViewModel.Instance.Settings.ShouldChangeAudioBitrate 
        ? metadata.AudioBitrate == (int) MainViewModel.Instance.Settings.AudioBitrate.Bitrate
        : true;
      return MainViewModel.Instance.Settings.ShouldConvertAudio && (!sameFormat || !sameBitrate);
    }

    /// <summary>
    /// Lazily yields the cache path of every downloaded file, in download order.
    /// </summary>
    private IEnumerable<string> GetFileLocations(DownloadItemValueObject item)
    {
      foreach (Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> tuple in item.Downloads)
      {
        yield return tuple.Item1.DownloadData.FileDestination;
      }
    }
    
    /// <summary>
    /// Returns the path of the first audio-only download, or null when every download carries
    /// video.
    /// </summary>
    private string GetAudioFromDownloadItemValueObject(DownloadItemValueObject item)
    {
      foreach (Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> keyValuePair in item.Downloads)
      {
        if (keyValuePair.Item2.HasAudioTrack && !keyValuePair.Item2.HasVideoTrack) return keyValuePair.Item1.DownloadData.FileDestination;
      }
      return null;
    }

    /// <summary>
    /// Same search as GetAudioFromDownloadItemValueObject, but returns the whole tuple.
    /// </summary>
    Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> GetAudioObjectFromDownloadItemValueObject(
      DownloadItemValueObject item)
    {
      foreach (Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> keyValuePair in item.Downloads)
      {
        if (keyValuePair.Item2.HasAudioTrack && !keyValuePair.Item2.HasVideoTrack) return keyValuePair;
      }
      return null;
    }

    /// <summary>
    /// Returns the first download that has a video track, with or without audio, or null when none
    /// has one.
    /// </summary>
    private Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> GetVideoFromDownloadItemValueObject(
      DownloadItemValueObject item)
    {
      foreach (Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> keyValuePair in item.Downloads)
      {
        if (keyValuePair.Item2.HasVideoTrack) return keyValuePair;
      }
      return null;
    }

    /// <summary>
    /// True exactly when no download is audio-only, meaning any audio has to come from a video
    /// file.
    /// </summary>
    private bool AudioHasToBeStripped(DownloadItemValueObject item)
    {
      foreach (Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> keyValuePair in item.Downloads)
      {
        if (!keyValuePair.Item2.HasVideoTrack && keyValuePair.Item2.HasAudioTrack)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Maps a youtube-dl format's string fields onto ffmpeg metadata. Unparsable bitrates become
    /// null, while unparsable height and width become 0, because int.TryParse sets its output to 0
    /// on failure.
    /// </summary>
    public FfmpegWrapper.MediaFileMetaInformation Convert(Format param)
    {
      FfmpegWrapper.MediaFileMetaInformation metaInformation = new FfmpegWrapper.MediaFileMetaInformation();
      int result;
      if (int.TryParse(param.AudioBitRate, out result))
      {
        metaInformation.AudioBitrate = result;
      }
      else
      {
        metaInformation.AudioBitrate = null;
      }
      metaInformation.AudioCodec = param.AudioCodec;
      metaInformation.FrameRate = param.FramesPerSeconds;
      metaInformation.HasAudioTrack = param.HasAudioTrack;
      metaInformation.HasVideoTrack = param.HasVideoTrack;
      metaInformation.SampleRate = param.AudioSamplingRate;
      if (int.TryParse(param.VideoBitRate, out result))
      {
        metaInformation.VideoBitrate = result;
      }
      else
      {
        metaInformation.VideoBitrate = null;
      }
      metaInformation.VideoCodec = param.VideoCodec;
      metaInformation.VideoFormat = param.ContainerFormat;
      result = 0;
      int.TryParse(param.VideoHeight, out result);
      metaInformation.VideoHeight = result;
      int.TryParse(param.VideoWidth, out result);
      metaInformation.VideoWidth = result;
      return metaInformation;
    }

    /// <summary>
    /// Creates the directory if needed, then appends (1), (2) and so on until the name is free.
    /// Example: with song.mp4 and song(1).mp4 present, the loop tests song.mp4, then song(1).mp4,
    /// and returns song(2).mp4.
    /// </summary>
    private string GenerateFileName(string directory, string filename, string extension)
    {
      if (!Directory.Exists(directory))
      {
        ZlpIOHelper.CreateDirectory(directory);
      }
      string fileName = string.Empty;
      int counter = 1;
      while (ZlpIOHelper.FileExists(ZlpPathHelper.Combine(directory, filename + fileName + extension)))
      {
        fileName = "(" + counter.ToString() + ")";
        counter++;
      }
      return ZlpPathHelper.Combine(directory, filename + fileName + extension);
    }

    /// <summary>
    /// Takes the audio track out of the first video download into a file whose extension comes from
    /// YouTubeDlWrapper.GetAudioExtension for that format. An ffmpeg failure adds a low-priority
    /// error and returns null instead of throwing.
    /// </summary>
    private string ExtractAudioFromVideo(DownloadItemValueObject item)
    {
      FfmpegWrapper wrapper = CreateFfmpegWrapper();
      Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> videoObj = GetVideoFromDownloadItemValueObject(item);
      string videoLocation = videoObj.Item1.DownloadData.FileDestination;
      string format = YouTubeDlWrapper.GetAudioExtension(videoObj.Item2);

      string fileName = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(videoLocation),
        ZlpPathHelper.GetFileNameWithoutExtension(videoLocation), $".{format}");

      try
      {
        fileName = wrapper.ExtractAudioFromVideo(videoLocation, fileName,
          Convert(videoObj.Item2).AudioFormatType);
      }
      catch (FfmpegWrapperException ex)
      {
        MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low,
          ErrorValueReason.CouldNotExtractAudio));

        return null;
      }

      return fileName;
    }

    /// <summary>
    /// Needs at least two downloads, one of them video-only; a single muxed download never triggers
    /// a combine.
    /// </summary>
    private bool VideoAndAudioHasToBeCombined(DownloadItemValueObject item)
    {
      if (item.Downloads.Count <= 1)
      {
        return false;
      }
      foreach (Tuple<IDownloadItem, Format, SpecificPostProcessValueObject> keyValuePair in item.Downloads)
      {
        if (keyValuePair.Item2.HasVideoTrack && !keyValuePair.Item2.HasAudioTrack)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Files go to the audio target folder unless their name ends with the extension of a known
    /// video format type, in which case they go to the video target folder. The match is
    /// case-sensitive.
    /// </summary>
    private bool TransferFile(
      DownloadItemValueObject item, string fileDestination)
    {
      string toLocation = item.PostProcessValueObject.AudioTargetLocation;
      foreach (CodecInfo.VideoFormatType videoFormatType in Enum.GetValues(typeof(CodecInfo.VideoFormatType)))
      {
        // Unknown, and any member with value 0, are skipped so they cannot claim a file.
        if (videoFormatType != CodecInfo.VideoFormatType.Unknown && (int) videoFormatType != 0 &&
            fileDestination.EndsWith(VideoFormatValueObject.GetFileExtension(videoFormatType)))
        {
          toLocation = item.PostProcessValueObject.VideoTargetLocation;
          break;
        }
      }

      string toLocationString = ZlpPathHelper.Combine(toLocation, ZlpPathHelper.GetFileNameFromFilePath(fileDestination));
      bool copied = true;
      try
      {
        // Any exception from the copy is caught and reported as a file authorization error, and
        // the file is not recorded in FinalFiles.
        PathUtil.CopyFileTo(fileDestination, toLocationString, item.PostProcessValueObject.OverrideExisting);
      }
      catch (Exception ex)
      {
        copied = false;
      }
      if(copied) item.FinalFiles.Add(toLocationString);

      if (!copied)
      {
        MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.FileAuthorizationIssueDownloadCache));
      }
        
      return copied;
    }

    /// <summary>
    /// Turns the chosen formats into queued transfers. One format becomes either an M3U8 container
    /// download saved as Title.mp4 or a single file download. Several formats are grouped under one
    /// DownloadManager with one file per format. Every file is recorded in item.Downloads together
    /// with its format, which the post-processing lookups rely on.
    /// </summary>
    private void Downloading(DownloadItemValueObject item, List<Format> formats)
    {
      // An empty format list, for example after a failed preprocess, queues nothing and attaches
      // no Stopped handler.
      if (formats == null || formats.Count == 0) return;
      if (formats.Count < 2)
      {
        Format containerFormat = formats.First();
        if (containerFormat.Url.EndsWith(ContainerFormatM3U8))
        {
          string fileName = item.SongValueObject.Title + ".mp4";
          // Titles may contain characters that are invalid in paths, so these are replaced before
          // the name is used in the cache folder.
          fileName = FileSystemHelper.ReplaceInvalidPathChars(fileName);
           item.DownloadItem =
            new DownloadContainer(new M3U8Parser(), new Uri(containerFormat.Url), fileName, DownloadCacheFolder);
        }
        else
        {
          string fileName = item.SongValueObject.Title + "." + containerFormat.Extension;
          fileName = FileSystemHelper.ReplaceInvalidPathChars(fileName);
          try
          {
            item.DownloadItem = new DownloadItem(new DownloadItemData(new Uri(containerFormat.Url), DownloadCacheFolder, fileName, true));
          }
          catch (UnauthorizedAccessException e)
          {
            MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.FileAuthorizationIssueDownloadCache));
            // On this error nothing is added to item.Downloads and the item is not queued.
            return;
          }
        }
        item.Downloads.Add(new Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>(item.DownloadItem, containerFormat, new SpecificPostProcessValueObject()
        {
          FileExtension = $".{containerFormat.Extension}"
        }));
      }
      else
      {
        DownloadManager manager = new DownloadManager();
        manager.DownloadData = new DownloadItemData();
        foreach (Format webpageFormat in formats)
        {
          string fileName = item.SongValueObject.Title + "." + webpageFormat.Extension;
          fileName = FileSystemHelper.ReplaceInvalidPathChars(fileName);
          IDownloadItem translatedItem = new DownloadItem(new DownloadItemData(new Uri(webpageFormat.Url), DownloadCacheFolder, fileName, true));
          manager.DownloadItems.Add(translatedItem);
          item.Downloads.Add(new Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>(translatedItem, webpageFormat, new SpecificPostProcessValueObject()
          {
            FileExtension = $".{webpageFormat.Extension}"
          }));
        }
        item.DownloadItem = manager;
      }

      // ItemOnStopped later matches the sender, the single item or the grouping manager, against
      // item.DownloadItem by DownloadData.ID.
      item.DownloadItem.Stopped += ItemOnStopped;
      _downloadManager.DownloadItems.Add(item.DownloadItem);
    }

    /// <summary>
    /// A stop in any state other than Finished ends here with the handler still attached. An Error
    /// state also reports that youtube-dl should be updated, logs the last error and the URL, and
    /// clears the youtube-dl cache. Only a finished transfer detaches the handler and starts
    /// post-processing.
    /// </summary>
    private void ItemOnStopped(IDownloadItem sender, EventArgs eventArgs)
    {
      if (sender.State.State != DownloadState.Finished)
      {
        if (sender.State.State == DownloadState.Error)
        {
          MainViewModel.Instance?.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium,
            ErrorValueReason.UpdateYoutubeDl));
          Log.Instance.Error("Error while Downloading: " + sender.State.LastError.ToString() + " url: " + sender.DownloadData.DownloadLocation?.ToString());
          YouTubeDlWrapper.RemoveCache();
        }
        return;
      }
      ViewHelper.InvalidateCommands();
      sender.Stopped -= ItemOnStopped;
      DownloadItemValueObject item = null;
      // If several items share the ID, the last one in Downloads wins.
      foreach (DownloadItemValueObject downloadItemValueObject in _downloads)
      {
        if (downloadItemValueObject.DownloadItem?.DownloadData.ID == sender.DownloadData.ID)
        {
          item = downloadItemValueObject;
        }
      }

      if (item != null)
      {
        ContinueDownloadProcess(item);
      }
    }

    /// <summary>
    /// Parses the page only when the stored result is shallow, then picks formats. Any exception
    /// yields an empty list, which Downloading treats as nothing to download.
    /// </summary>
    private async Task<List<Format>> PreProcess(DownloadItemValueObject item)
    {
      List<Format> returnValue = new List<Format>();
      try
      {
        if (item.SongValueObject.Result.IsShallow)
        {
          item.Status = ViewHelper.GetLanguageResourceString(StatusPreParse);
          await ParseResult(item);
        }

        returnValue = GetBestFormat(item.SongValueObject.Result, item.PostProcessValueObject);
      }
      catch (Exception e)
      {
      }
      return returnValue;
    }

    /// <summary>
    /// An index of -1 means no such format. For Video or MusicAndVideo, a best video format that is
    /// not the best combined one is returned together with the best audio format, to be muxed
    /// later. Otherwise the video format is taken alone and, for audio targets, the best audio
    /// format is added. When no audio-only format exists and no video was added, the best audio
    /// with the smallest video is used instead.
    /// </summary>
    private List<Format> GetBestFormat(Result result, PostProcessValueObject postProcess)
    {
      List<Format> returnValue = new List<Format>();
      if (result.Formats.Count == 0)
        return returnValue;
      // A SpecificFormatIndex other than -1 overrides the automatic video choice.
      int bestVideoFormat = postProcess.SpecificFormatIndex == -1
        ? result.BestVideoFormat
        : postProcess.SpecificFormatIndex;
      bool videoAdded = false;
      if(postProcess.TargetMedia == PostProcessValueObject.Target.Video ||
              postProcess.TargetMedia == PostProcessValueObject.Target.MusicAndVideo )
      {
        // Example: BestVideoFormat 3, BestVideoFormatWithAudio 1 and BestAudioFormat 5 return
        // Formats[3] and Formats[5]. If BestVideoFormatWithAudio is also 3, the method continues
        // below and returns Formats[3] alone for Video.
        if(bestVideoFormat != -1 && result.BestVideoFormatWithAudio != bestVideoFormat )
        {
          if (bestVideoFormat != -1)
            returnValue.Add( result.Formats[bestVideoFormat]);
          if(result.BestAudioFormat != -1)
            returnValue.Add(result.Formats[result.BestAudioFormat]);
          return returnValue;
        }
      }
      if((postProcess.TargetMedia == PostProcessValueObject.Target.Video ||
          postProcess.TargetMedia == PostProcessValueObject.Target.MusicAndVideo ))
      {
        if (bestVideoFormat != -1)
        {
          returnValue.Add(result.Formats[bestVideoFormat]);
          videoAdded = true;
        }
        else
        {
          MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.NoSuitableVideoFormatFound));
        }
      }
      if ((postProcess.TargetMedia == PostProcessValueObject.Target.Music ||
          postProcess.TargetMedia == PostProcessValueObject.Target.MusicAndVideo) )
      {
        if (result.BestAudioFormat != -1)
        {
          returnValue.Add(result.Formats[result.BestAudioFormat]);
        }
        else
        {
          // When a video was already added, its audio track can be extracted later, so no extra
          // format is needed.
          if (!videoAdded)
          {
            if (result.BestAudioFormatWithSmallestVideo != -1)
              returnValue.Add(result.Formats[result.BestAudioFormatWithSmallestVideo]);
            else
            {
              MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.NoSuitableAudioFormatFound));
            }
          }
        }
      }
      return returnValue;
    }

    /// <summary>
    /// The preferred extensions and height from the post-process options are passed to youtube-dl,
    /// and parsing runs off the UI thread. On any failure the song's Result is left unchanged, so
    /// GetBestFormat works on the shallow result.
    /// </summary>
    private static async Task ParseResult(DownloadItemValueObject item)
    {
      YouTubeDlWrapper wrapper = new YouTubeDlWrapper();
      try
      {
        YouTubeDlWrapper.FormatFilterOptions options = new YouTubeDlWrapper.FormatFilterOptions();
        options.PreferredAudioFormat = item.PostProcessValueObject.AudioFormat.FileExtension;
        options.PreferredVideoFormat = item.PostProcessValueObject.VideoFormat.FileExtension;
        options.PreferredHeight = item.PostProcessValueObject.Resolution.Height;

        item.SongValueObject.Result = await Task.Factory.StartNew(() => wrapper.GetResultsForUrl(item.SongValueObject.Result.WebpageUrl, options));
      }
      catch (YoutubeDlException ex)
      {
        // Only errors other than a missing youtube-dl or no suitable video mark the item itself as
        // failed.
        if(ex.Error == YouTubeDlWrapper.YoutubeDlError.YouTubeDlNotFound )
        {
          MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.UpdateYoutubeDl));
        }
        else if(ex.Error == YouTubeDlWrapper.YoutubeDlError.NoSuitableVideoFound)
        {
          MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.NoVideoFound));
        }
        else
        {
          item.HasError = true;
          string errorString = wrapper.GetErrorString();
          item.ErrorDetail = string.IsNullOrWhiteSpace(errorString) ? "something went wrong!" : errorString;
        }
      }
      catch (Exception e)
      {
        item.HasError = true;
        string errorString = wrapper.GetErrorString();
        item.ErrorDetail = string.IsNullOrWhiteSpace(errorString) ? "something went wrong!" : errorString;
      }


    }

    /// <summary>
    /// Removes the transfer from the shared queue and the item from the list; the item's files are
    /// not deleted here.
    /// </summary>
    public void RemoveDownloadItem(DownloadItemValueObject item)
    {
      _downloadManager.DownloadItems.Remove(item?.DownloadItem);
      Downloads.Remove(item);
    }
    
    /// <summary>
    /// Order matters: the download list is restored before the manager, so that Initialised can
    /// link each restored entry to its transfer. Always returns true, because failures are caught
    /// inside.
    /// </summary>
    public bool FetchModel()
    {
      if (!ZlpIOHelper.DirectoryExists(ThumbnailPath))
      {
        ZlpIOHelper.CreateDirectory(ThumbnailPath);
      }
      FetchDownloadModel();
      FetchDownloadManager();
      return true;
    }

    /// <summary>
    /// Restores Downloads from the XML list, skipping entries saved during PostProcessing. A
    /// missing file returns at once, and any read or deserialize error is ignored, leaving
    /// Downloads without the stored entries.
    /// </summary>
    private void FetchDownloadModel()
    {
      StreamReader reader = null;
      if (!ZlpIOHelper.FileExists(DownloadListPath)) return;
      try
      {
        reader = new StreamReader(
          new FileStream(
            ZlpIOHelper.CreateFileHandle(DownloadListPath, ZetaLongPaths.Native.CreationDisposition.OpenExisting,
              ZetaLongPaths.Native.FileAccess.GenericRead, ZetaLongPaths.Native.FileShare.Read),
            System.IO.FileAccess.Read), false);
        XmlSerializer serializer =
          new XmlSerializer(Downloads.GetType());
        foreach (DownloadItemValueObject download in
            (ObservableCollection<DownloadItemValueObject>) serializer.Deserialize(reader)){
              if(download.ProcessStep != DownloadItemValueObject.Step.PostProcessing)
                Downloads.Add(download);
            }
      }
      catch (Exception)
      {
      }
      finally
      {
        reader?.Dispose();
      }
    }
    
    private void FetchDownloadManager()
    {
      // When MainViewModel.IsNewVersion returns true, the HTTP handler's error limit is set to 10.
      if (MainViewModel.IsNewVersion(2018))
      {
        HttpHandlerSettings.Instance.MaxErrors = 10;
      }

      // Without a saved state file, a fresh manager is created and started.
      if (!File.Exists(DownloadStatePath))
      {
        _downloadManager = new DownloadManager();
        
        Initialised();

        return;
      }
      try
      {
        try
        {
          // The download cache and thumbnail folders are emptied depending on the path checks
          // below. Per-file failures in the first pass are logged, and the ZetaLongPaths pass that
          // follows deletes whatever it lists, with its errors caught and logged by the enclosing
          // handler.
          if (!DownloadCacheFolder.ToLowerInvariant().EndsWith(DownloadCacheFolderName))
          {
            try
            {
              DirectoryInfo directory = new DirectoryInfo(DownloadCacheFolder);
              foreach (FileInfo file in directory.GetFiles())
              {
                if(file.Exists)
                  file.Delete();
              }
            }
            catch (Exception e)
            {
              Log.Error("could not delete files:", e);
            }
            ZlpIOHelper.GetFiles(DownloadCacheFolder, "*.*").ToList().ForEach(p => p.Delete());
          }
          if (!ThumbnailPath.ToLowerInvariant().EndsWith(ThumbnailFolder))
          {
            try
            {
              DirectoryInfo directory = new DirectoryInfo(ThumbnailPath);
              foreach (FileInfo file in directory.GetFiles())
              {
                if(file.Exists)
                  file.Delete();
              }
            }
            catch (Exception e)
            {
              Log.Error("could not delete files:", e);
            }
            ZlpIOHelper.GetFiles(ThumbnailPath, "*.*").ToList().ForEach(p => p.Delete());
          }
        }
        catch (Exception e)
        {
          Log.Error("could not delete files:", e);
        }

        // Whether or not clearing succeeded, a new manager is created and started; the outer catch
        // does the same if that fails.
        _downloadManager = new DownloadManager();

        Initialised();
      }
      catch (Exception e)
      {
        _downloadManager = new DownloadManager();
        Initialised();
      }
    }

    /// <summary>
    /// Links each restored list entry to the manager item with the same ID, then starts the
    /// manager, so transfers run only after FetchModel.
    /// </summary>
    private void Initialised()
    {
      foreach (IDownloadItem item in _downloadManager.DownloadItems)
      {
        foreach (DownloadItemValueObject value in Downloads)
        {
          if(value.DownloadItemId == item.DownloadData.ID)
          {
            value.DownloadItem = item;
          }
        }
      }
      _downloadManager.DownloadAsync();
    }

    /// <summary>
    /// Writes the list first, then the manager state; always returns true.
    /// </summary>
    public bool StoreModel()
    {
      StoreDownloadModel();
      StoreDownloadManager();
      return true;
    }

    /// <summary>
    /// Writes the download list that FetchDownloadModel reads back; a failure is logged.
    /// </summary>
    private void StoreDownloadModel()
    {
      try
      {
        // Passing false overwrites the previous list instead of appending to it.
        using (StreamWriter writer = new StreamWriter(DownloadListPath, false))
        {
          new XmlSerializer(Downloads.GetType()).Serialize(writer, Downloads);
        }
      }
      catch (Exception e)
      {
        Log.Error("Could not store the download list.", e);
      }
    }

    /// <summary>
    /// Finished transfers are dropped before saving, so only unfinished ones are stored. They are
    /// collected first because a collection cannot change while it is being enumerated, and the
    /// manager is stopped before removal and serialization. A null manager, meaning FetchModel
    /// never ran, stores nothing, and any failure is ignored.
    /// </summary>
    private void StoreDownloadManager()
    {
      if (_downloadManager == null) return;

      try
      {
        List<IDownloadItem> itemsToRemove = new List<IDownloadItem>();
        foreach (IDownloadItem downloadItem in _downloadManager.DownloadItems)
        {
          if (downloadItem.State.State == DownloadState.Finished)
          {
            itemsToRemove.Add(downloadItem);
          }
        }

        _downloadManager.Stop();
        foreach (IDownloadItem downloadItem in itemsToRemove)
        {
          _downloadManager.DownloadItems.Remove(downloadItem);
        }

        DownloadStateSerializer.Serialize(_downloadManager, DownloadStatePath);
      }
      catch (Exception)
      {
        
      }
    }

    /// <summary>
    /// Downloads a thumbnail into the thumbnail folder and assigns it to thumbnail.Image. Returns
    /// null only when both URLs are blank; any other failure, including a missing origin URL, gives
    /// an empty BitmapImage instead.
    /// </summary>
    public static async Task<BitmapImage> LoadImage(
      ThumbnailValueObject thumbnail)
    {
      if (string.IsNullOrWhiteSpace(thumbnail.LocalUrl) && string.IsNullOrWhiteSpace(thumbnail.OriginUrl)) return null;
      WebClient webClient = new WebClient();
      BitmapImage bitmapImage;
      try
      {
        // The local name is the thumbnail ID plus the origin URL's text from its last dot; for
        // example, ID 42 and an origin ending in /hq.jpg give 42.jpg.
        string localUrl = thumbnail.Id.ToString() + thumbnail.OriginUrl.Substring(thumbnail.OriginUrl.LastIndexOf('.'));
        Uri originUri = new Uri(InternetHelper.PointAtStandIn(thumbnail.OriginUrl));
        string localUri = ZlpPathHelper.Combine(XmlModelStorer.GetStoragePath(MainViewModel.Instance.AppInformation), ThumbnailFolder, localUrl);
        await webClient.DownloadFileTaskAsync(originUri, localUri);
        bitmapImage = new BitmapImage(new Uri(localUri));
      }
      catch (Exception )
      {
        bitmapImage = new BitmapImage();
      }
      finally
      {
        webClient.Dispose();
      }
      // Freezing makes the bitmap read-only, so it can be used from threads other than the one
      // that created it.
      bitmapImage.Freeze();
      thumbnail.Image = bitmapImage;
      return bitmapImage;
    }

    /// <summary>
    /// Setters are private and raise PropertyChanged only when a different collection is assigned.
    /// </summary>
    public ObservableCollection<SongValueObject> DownloadList
    {
      get { return _downloadList; }
      private set
      {
        if (Equals(value, _downloadList)) return;
        _downloadList = value;
        OnPropertyChanged();
      }
    }
    public ObservableCollection<DownloadItemValueObject> Downloads
    {
      get { return _downloads; }
      private set
      {
        if (Equals(value, _downloads)) return;
        _downloads = value;
        OnPropertyChanged();
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the name of the calling property.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
