using System.Globalization;
using LordaNia;
using YouTubeSongDownloader.Advertisement.ViewModel;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    /// <summary>What the downloader gets from the vendor's services: the advertisements, where the app has them.</summary>
    public class ApiModel
    {
        public AdvertisementViewModel Advertisement { get; } = new AdvertisementViewModel();

        public bool FetchModel()
        {
            var appInformation = MainViewModel.Instance.AppInformation;
            if (appInformation?.Features.Advertisements != true)
            {
                return false;
            }
            Advertisement.Refresh(appInformation, LanguageHelper.Instance.SelectedLanguage?.CultureInfo ?? CultureInfo.CurrentUICulture);
            return true;
        }
    }
}
