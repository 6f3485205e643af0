// Stand-in for GarmeTo.Models.GarmeToRequestSettings (the vendor API client, not available): the
// request's parameters and user.
using System.Collections.Specialized;

namespace GarmeTo.Models
{
    public class GarmeToRequestSettings
    {
        public GarmeToRequestSettings(NameValueCollection parameters, string userId, string userEmail)
        {
            Parameters = parameters;
            UserId = userId;
            UserEmail = userEmail;
        }

        public NameValueCollection Parameters { get; }
        public string UserId { get; }
        public string UserEmail { get; }
    }
}
