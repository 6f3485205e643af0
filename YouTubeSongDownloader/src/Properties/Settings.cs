using System.Configuration;

namespace YouTubeSongDownloader.Properties
{
    /// <summary>The application's settings: the values its AppInformation is made of.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("YouTubeSongDownloader")]
        public string AppName => (string)this[nameof(AppName)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("6")]
        public string AppId => (string)this[nameof(AppId)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0.0")]
        public string Version => (string)this[nameof(Version)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("2019")]
        public string Year => (string)this[nameof(Year)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string BuildNumber => (string)this[nameof(BuildNumber)];

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string Affiliate => (string)this[nameof(Affiliate)];
    }
}
