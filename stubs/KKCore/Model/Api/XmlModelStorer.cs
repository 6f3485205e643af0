// Stand-in for KKCore's XmlModelStorer (the maker's library, not available): keeps a model as an
// XML file named after its type in the application's data folder.
using System.IO;
using System.Xml.Serialization;
using AlbeLix.Helper;
using AlbeLix.Models;

namespace KKCore.Model.Api
{
    public static class XmlModelStorer
    {
        public static string GetStoragePath(AppInformation appInformation)
        {
            string path = ApplicationHelper.GetApplicationDataPath(appInformation);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>Replaces the model with the stored one of its type; without a readable file it stays.</summary>
        public static void FetchModel(ref object model, AppInformation appInformation)
        {
            string file = FileOf(model, appInformation);
            if (!File.Exists(file))
                return;
            try
            {
                using (var stream = File.OpenRead(file))
                {
                    model = new XmlSerializer(model.GetType()).Deserialize(stream);
                }
            }
            catch (System.InvalidOperationException)
            {
                // An unreadable file leaves the model as it is.
            }
        }

        public static void StoreModel(ref object model, AppInformation appInformation)
        {
            using (var stream = File.Create(FileOf(model, appInformation)))
            {
                new XmlSerializer(model.GetType()).Serialize(stream, model);
            }
        }

        private static string FileOf(object model, AppInformation appInformation)
        {
            return Path.Combine(GetStoragePath(appInformation), model.GetType().Name + ".xml");
        }
    }
}
