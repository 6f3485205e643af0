using System.IO;
using Newtonsoft.Json;

namespace MinoDor.Model
{
    /// <summary>
    /// The settings every application keeps, stored as a JSON file. Window bounds stay null until
    /// the main window has been closed once.
    /// </summary>
    public class BaseSettings
    {
        public string Language { get; set; }
        public bool IsAutomaticUpdateEnabled { get; set; } = true;
        public bool IsMainWindowMaximized { get; set; }
        public double? MainWindowLeft { get; set; }
        public double? MainWindowTop { get; set; }
        public double? MainWindowWidth { get; set; }
        public double? MainWindowHeight { get; set; }

        public static BaseSettings Load(string filePath) => Load<BaseSettings>(filePath);

        /// <summary>An empty file gives defaults.</summary>
        public static T Load<T>(string filePath) where T : BaseSettings, new()
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath)) ?? new T();
        }

        public void Save(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            File.WriteAllText(filePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }
    }
}
