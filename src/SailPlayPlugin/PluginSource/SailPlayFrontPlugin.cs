using System;
using System.IO;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using SailPlayPlugin.App.DependencyInjection.Controllers;
using SailPlayPlugin.App.DependencyInjection.Modules;
using SailPlayPlugin.App.Extensions.Order;
using Serilog;
using Serilog.Events;

namespace SailPlayPlugin.App
{
    /// <summary>
    /// Точка входа плагина: iikoFront создаёт этот класс при загрузке плагина
    /// </summary>
    public class SailPlayFrontPlugin : IFrontPlugin
    {
        private readonly NinjectController _controller;
        private readonly INotificationService _notifications;

        public SailPlayFrontPlugin()
        {
            _controller = new NinjectController(new PluginContextModule());
            PluginContext.Kernel = _controller.Kernel;
            var logPath = Path.Combine(Path.GetDirectoryName(typeof(SailPlayFrontPlugin).Assembly.Location), "logs", "SailPlayPlugin.log");
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Is(PluginContext.Config.IsEnabledExtendedLogging ? LogEventLevel.Debug : LogEventLevel.Information)
                .WriteTo.File(logPath, rollingInterval: RollingInterval.Day)
                .CreateLogger();
            _notifications = _controller.Kernel.Get<INotificationService>();
            _notifications.OrderChanged += OnOrderChanged;
            Log.Information("SailPlay plugin started");
        }

        private static void OnOrderChanged(IOrder order, OrderStatus statusBefore)
        {
            if (order.Status == OrderStatus.Closed)
            {
                if (PluginContext.Config.EnabledChequeProcessor)
                    order.SendToSailPlay();
            }
            else if (statusBefore == OrderStatus.Closed)
            {
                order.DeleteFromSailPlay().AsUnsended();
            }
        }

        public void Dispose()
        {
            _notifications.OrderChanged -= OnOrderChanged;
            _controller.Dispose();
            PluginContext.Kernel = null;
            Log.Information("SailPlay plugin stopped");
            Log.CloseAndFlush();
        }
    }
}
