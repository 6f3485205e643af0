// Stand-in for PrinoTia.ViewModel.RegistrationHelper (the maker's licence check, not available):
// the licence server can't be had, so registration always refuses.
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using AlbeLix.Models;

namespace PrinoTia.ViewModel
{
    public static class RegistrationHelper
    {
        public static Task<bool> RegisterProgram(AppInformation appInformation, CultureInfo culture, Window owner, bool showDialog)
        {
            return Task.FromResult(false);
        }
    }
}
