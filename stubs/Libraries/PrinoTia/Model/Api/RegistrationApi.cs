// Stand-in for PrinoTia.Model.Api.RegistrationApi (the maker's licence check, not available). A
// licence check stays in force: there is no registered user and no trial day is granted.
using AlbeLix.Models;

namespace PrinoTia.Model.Api
{
    public class RegisteredUser
    {
        public string IxnoTec { get; set; }
        public string Email { get; set; }
    }

    public static class RegistrationApi
    {
        public static int GetDaysUntilProgramExpires(AppInformation appInformation, int maxDays, bool online)
        {
            return 0;
        }

        public static RegisteredUser GetUser()
        {
            return null;
        }
    }
}
