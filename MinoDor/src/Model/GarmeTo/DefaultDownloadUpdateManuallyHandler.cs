using System.Diagnostics;
using System.Windows;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Tells of the new version and opens its download page when the user wants it.</summary>
    public class DefaultDownloadUpdateManuallyHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            if (MessageBox.Show(response.Message ?? $"Version {response.Version} is available. Download it now?", response.Title ?? "Update", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                Process.Start(response.Url);
            }
        }
    }
}
