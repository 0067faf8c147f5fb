/*
 * Gives static access to the plugin's services by resolving each one from the Ninject kernel set
 * when the plugin starts. Kernel stays null before that and after the plugin is disposed, so these
 * properties only work while the plugin is running.
 */
using Awesome.Iiko.SailPlayClients.Interfaces;
using Awesome.Iiko.ViewSession;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using SailPlayPlugin.App.Interfaces;

namespace SailPlayPlugin.App
{
    /// <summary>
    /// Сервисы плагина из ядра, созданного при запуске плагина
    /// </summary>
    public static class PluginContext
    {
        internal static IKernel Kernel { get; set; }

        /// <summary>
        /// Each access resolves again from the kernel, so instance lifetimes follow the kernel's
        /// bindings.
        /// </summary>
        public static IOperationService Operations => Kernel.Get<IOperationService>();
        public static ICredentials Credentials => Kernel.Get<ICredentials>();
        public static IPluginConfig Config => Kernel.Get<IPluginConfig>();
        public static IUserClient UserClient => Kernel.Get<IUserClient>();
        public static ISenderClient SenderClient => Kernel.Get<ISenderClient>();
        public static IPurchaseClient PurchaseClient => Kernel.Get<IPurchaseClient>();
        public static IPromocodeClient PromocodeClient => Kernel.Get<IPromocodeClient>();
        public static IViewSession ViewSession => Kernel.Get<IViewSession>();
    }
}
