namespace LanroLia.Platform.Plugin.UpdateManager.Updater.Types
{
    /// <summary>
    /// Start parameters read from appsettings.json: the local configuration file is
    /// "&lt;app&gt;/&lt;ProductId&gt;/&lt;ConfigId&gt;.json", downloaded from ConfigUrl when absent.
    /// </summary>
    public class ConfigParams
    {
        public string ProductId { get; set; }

        public string ConfigId { get; set; }

        public string ConfigUrl { get; set; }
    }
}
