/*
 * Holds the current advertisement list and raises a change notification whenever a different list
 * is assigned. Refresh fetches the list from AdvertisementApi.GetAdvertisements on a background
 * task, then assigns it on the GUI thread so bound views see the update there.
 */
using AbApi.Model.Api;
using AlbeLix.Models;
using AbCommons.Helper;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace YouTubeSongDownloader.Advertisement.ViewModel
{
    public class AdvertisementViewModel : INotifyPropertyChanged
    {
        public AdvertisementViewModel()
        { }


        List<AbApi.Model.DataTransferObjects.Responses.Advertisement> _advertisements;
        /// <summary>
        /// Returns before the fetch completes. The new list arrives later through the
        /// Advertisements setter. Width, height and query are passed to the API unchanged, with
        /// defaults of 0, 0 and null.
        /// </summary>
        public void Refresh(AppInformation appInformation, CultureInfo cultureInfo, int width = 0, int height = 0, string query = null)
        {
            Task.Factory.StartNew(async () =>
            {
                List<AbApi.Model.DataTransferObjects.Responses.Advertisement> adverts = await AdvertisementApi.GetAdvertisements(appInformation, cultureInfo, width, height, query);
                ViewHelper.ExecuteOnGuiThread(() =>
                {
                    Advertisements = adverts;
                });
            });
        }
        

        public List<AbApi.Model.DataTransferObjects.Responses.Advertisement> Advertisements
        {
            get
            {
                return _advertisements;
            }

            set
            {
                // This compares references, so assigning the same list instance, even after
                // changing its contents, raises no notification.
                if (value == _advertisements)
                    return;
                _advertisements = value;
                OnPropertyChanged(nameof(Advertisements));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers this does nothing. Otherwise propertyName defaults to the calling
        /// member's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
