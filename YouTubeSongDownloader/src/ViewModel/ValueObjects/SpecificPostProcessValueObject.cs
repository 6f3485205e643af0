namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    /// <summary>What belongs to one downloaded file of an item.</summary>
    public class SpecificPostProcessValueObject
    {
        public string FileExtension { get; set; }
    }
}
