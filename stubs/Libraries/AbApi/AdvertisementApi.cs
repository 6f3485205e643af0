// Stand-in for the vendor API client's advertisement service (AbApi, the same library as GarmeTo;
// not available): an ad service, so this plain stand-in serves no adverts.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using AlbeLix.Models;

namespace AbApi.Model.DataTransferObjects.Responses
{
    public class Advertisement
    {
    }
}

namespace AbApi.Model.Api
{
    public static class AdvertisementApi
    {
        public static Task<List<AbApi.Model.DataTransferObjects.Responses.Advertisement>> GetAdvertisements(AppInformation appInformation, CultureInfo culture, int width, int height, string query)
        {
            return Task.FromResult(new List<AbApi.Model.DataTransferObjects.Responses.Advertisement>());
        }
    }
}
