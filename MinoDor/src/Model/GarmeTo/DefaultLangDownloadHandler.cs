using System.IO;
using CytaLin.Logging;
using GarmeTo.Interfaces;
using GarmeTo.Models;
using LordaNia;

namespace MinoDor.Model.GarmeTo
{
    /// <summary>Stores the received language file beside the others; it is read at the next start.</summary>
    public class DefaultLangDownloadHandler : IGarmeToEventHandler
    {
        public void Execute(GarmeToResponse response)
        {
            Directory.CreateDirectory(LanguageHelper.LanguageFolder);
            File.WriteAllText(Path.Combine(LanguageHelper.LanguageFolder, Path.GetFileName(response.FileName)), response.Content);
            Log.Info("Language file stored: " + response.FileName);
        }
    }
}
