/*
 * Registers the plugin's dependencies with Ninject. Front API services (log, operations,
 * notifications, integration, service provider) are bound to factories that read the static plugin
 * context each time they are resolved. Credentials come from authenticating with a PIN constant,
 * and one view session is shared. Load then reads the plugin config once, builds a SailPlay client
 * config from it, and binds the config and four SailPlay clients as singletons.
 */
using Awesome.Iiko.SailPlayClients.Clients;
using Awesome.Iiko.SailPlayClients.Interfaces;
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.ViewSession;
using Awesome.Iiko.ViewSession.Enums;
using Ninject;
using Ninject.Modules;
using Resto.Front.Api;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Interfaces;
using System;

namespace SailPlayPlugin.App.DependencyInjection.Modules
{
    public class PluginContextModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ILog>().ToMethod(context => Resto.Front.Api.PluginContext.Log);
            // No scope is set, so each resolution of credentials calls AuthenticateByPin again.
            Bind<Resto.Front.Api.Data.Security.ICredentials>().ToMethod(context => Resto.Front.Api.PluginContext.Operations.AuthenticateByPin(Consts.IikoUserPin));
            Bind<IServiceProvider>().ToMethod(context => Resto.Front.Api.PluginContext.Services);
            Bind<IOperationService>().ToMethod(context => Resto.Front.Api.PluginContext.Operations);
            Bind<INotificationService>().ToMethod(context => Resto.Front.Api.PluginContext.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(context => Resto.Front.Api.PluginContext.Integration);
            Bind<IViewSession>().ToMethod(context => new ViewSession(ProcessAttachingType.Application))
                .InSingletonScope();
            ClientsLoad();
        }
        private IPluginConfig ConfigLoad()
        {
            // The config is read once, while the module loads, not at resolution. Later changes
            // are seen only after a new kernel is built, for example through ResetModule.
            var config = ConfigLoader.PluginConfigLoad();
            Bind<IPluginConfig>().ToMethod(context => config)
                .InSingletonScope();
            return config;
        }
        private void ClientsLoad()
        {
            var config = ConfigLoad();

            // The numeric config values become strings here; a PinCode of 1234 becomes "1234". All
            // four clients share this one config instance.
            var sailPlayConfig = new SailPlayConfig()
            {
                PinCode = config.PinCode.ToString(),
                Server = config.SailPlayServer,
                StoreDepartmentId = config.StoreDepartmentId.ToString(),
                StoreDepartmentKey = config.StoreDepartmentKey.ToString(),
            };
            // Регистрация клиента для работы с пользователями
            Bind<IUserClient>().ToMethod(context => new UserClient(sailPlayConfig))
                .InSingletonScope(); // Сделано через InSingletonScope, обязательно 
                                     // Регистрация клиента для создания отправки чеков в SailPlay
            Bind<ISenderClient>().ToMethod(context => new SenderClient(sailPlayConfig))
                .InSingletonScope();

            // Регистрация клиента для работы с чеками
            Bind<IPurchaseClient>().ToMethod(context => new PurchaseClient(sailPlayConfig))
                .InSingletonScope();

            // Регистрация клиента для работы с промокодами
            Bind<IPromocodeClient>().ToMethod(context => new PromocodeClient(sailPlayConfig))
                .InSingletonScope();
        }
    }
}
