/*
 * Reads the plugin settings from an XML file beside the plugin assembly.
 */
using System.IO;
using System.Xml.Serialization;
using SailPlayPlugin.App.Interfaces;
using SailPlayPlugin.App.Models;

namespace SailPlayPlugin.App.Helpers
{
    public static class ConfigLoader
    {
        public const string ConfigFileName = "SailPlayPlugin.config.xml";

        /// <summary>
        /// Читает настройки плагина из файла рядом со сборкой плагина
        /// </summary>
        public static IPluginConfig PluginConfigLoad()
        {
            // The folder comes from the assembly's own location, not from the working directory.
            var path = Path.Combine(Path.GetDirectoryName(typeof(ConfigLoader).Assembly.Location), ConfigFileName);
            // A missing file makes OpenRead throw; the stream is closed when the method returns.
            using var stream = File.OpenRead(path);
            return (PluginConfig)new XmlSerializer(typeof(PluginConfig)).Deserialize(stream);
        }
    }
}
