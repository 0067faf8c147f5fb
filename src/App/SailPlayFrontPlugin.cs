/*
 * Starts and stops the plugin: it builds the service kernel, sets up the log, listens for order
 * changes and adds the SailPlay button to the order screen. Closed orders are passed to SailPlay,
 * and orders leaving the closed state go through the delete calls. Dispose undoes the same steps
 * in reverse order.
 */
using System;
using System.IO;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.DependencyInjection.Controllers;
using SailPlayPlugin.App.DependencyInjection.Modules;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Wpf.Views;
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
        private readonly IDisposable _button;

        public SailPlayFrontPlugin()
        {
            _controller = new NinjectController(new PluginContextModule());
            // Set before logging is configured, because reading Config already needs the kernel.
            PluginContext.Kernel = _controller.Kernel;
            // Log files go into a logs folder next to the plugin assembly, one file per day.
            var logPath = Path.Combine(Path.GetDirectoryName(typeof(SailPlayFrontPlugin).Assembly.Location), "logs", "SailPlayPlugin.log");
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Is(PluginContext.Config.IsEnabledExtendedLogging ? LogEventLevel.Debug : LogEventLevel.Information)
                .WriteTo.File(logPath, rollingInterval: RollingInterval.Day)
                .CreateLogger();
            _notifications = _controller.Kernel.Get<INotificationService>();
            _notifications.OrderChanged += OnOrderChanged;
            _button = _controller.Kernel.Get<IPluginIntegrationService>().AddButtonOnOrderScreen("SailPlay", ShowActionSelector);
            Log.Information("SailPlay plugin started");
        }

        private static void OnOrderChanged(IOrder order, OrderStatus statusBefore)
        {
            // Reaching or staying in Closed only sends the order, and only when the cheque
            // processor setting is on.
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

        /// <summary>
        /// The button callback passes the order, operation service and view manager; the window
        /// gets only the order id with them.
        /// </summary>
        private static void ShowActionSelector((IOrder order, IOperationService operationService, IViewManager viewManager) context)
            => PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(context.order.Id, context.viewManager, context.operationService,
                ex => Log.Information(ex, "SailPlay window of order {OrderId} closed: {ErrorMessage}", context.order.Id, ex.Message)));

        /// <summary>
        /// The button and handler are removed before the kernel goes away, so no callback reaches a
        /// disposed kernel.
        /// </summary>
        public void Dispose()
        {
            _button.Dispose();
            _notifications.OrderChanged -= OnOrderChanged;
            _controller.Dispose();
            PluginContext.Kernel = null;
            Log.Information("SailPlay plugin stopped");
            // The stop message is written before the log is flushed and closed.
            Log.CloseAndFlush();
        }
    }
}
