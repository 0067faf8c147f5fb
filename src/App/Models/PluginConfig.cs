/*
 * Plugin settings filled by XmlSerializer in ConfigLoader, so property names must match the
 * element names in the config file.
 */
using SailPlayPlugin.App.Interfaces;

namespace SailPlayPlugin.App.Models
{
    public class PluginConfig : IPluginConfig
    {
        public bool IsEnabledPhoneCheckinSmsVerefication { get; set; }
        /// <summary>
        /// When on, the plugin sends each closed order on to SailPlay.
        /// </summary>
        public bool EnabledChequeProcessor { get; set; }
        /// <summary>
        /// Extended logging sets the minimum log level to Debug instead of Information.
        /// </summary>
        public bool EnabledBonusWriteOff { get; set; }
        public bool IsEnabledExtendedLogging { get; set; }
        public int PinCode { get; set; }
        public int StoreDepartmentId { get; set; }
        public int StoreDepartmentKey { get; set; }
        public string SailPlayServer { get; set; }
        public string UpdateServer { get; set; }
    }
}
