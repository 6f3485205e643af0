using System;
using System.Globalization;
using System.Windows.Data;
using PrideTia.Model.DataTransferObjects;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.View.Converters
{
    /// <summary>Shows a search result as the song it gives, with download and play.</summary>
    public class ResultToSongConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Result result ? SongValueObject.FromResult(result) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
