namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class ResolutionValueObject
    {
        public Resolution Resolution { get; set; } = Resolution.x720;

        /// <summary>The picture height in lines, as the name of the resolution says.</summary>
        public int Height => int.Parse(Resolution.ToString().Substring(1));
    }
}
