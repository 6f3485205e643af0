/*
 * Writes the received info file's content into the application data folder, creating the folder
 * first, and logs its name.
 */
using System.IO;
using AlbeLix.Helper;
using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Stores the received info file in the application's data folder.</summary>
    public class DefaultInfoFileUpdateHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            string folder = ApplicationHelper.GetApplicationDataPath(AbstractApplication.AppInformation);
            Directory.CreateDirectory(folder);
            // Path.GetFileName keeps only the name, so the file lands directly in that folder; an
            // existing file of the same name is replaced.
            File.WriteAllText(Path.Combine(folder, Path.GetFileName(response.FileName)), response.Content);
            Log.Info("Info file stored: " + response.FileName);
        }
    }
}
