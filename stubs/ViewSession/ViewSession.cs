// Stand-in for Awesome.Iiko.ViewSession, the window session library, which cannot be had here:
// it shows one plugin window at a time (a new view replaces the open one) on a WPF thread of
// its own.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Awesome.Iiko.ViewSession.Enums;

namespace Awesome.Iiko.ViewSession.Enums
{
    public enum ProcessAttachingType { Application }
}

namespace Awesome.Iiko.ViewSession
{
    public interface IViewSession
    {
        void ShowView(Func<Window> windowGenerator);
        void Close();
    }

    public class ViewSession : IViewSession
    {
        private readonly Dispatcher _dispatcher;
        private Window _window;

        public ViewSession(ProcessAttachingType attachingType)
        {
            using var ready = new ManualResetEventSlim();
            Dispatcher dispatcher = null;
            var thread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                ready.Set();
                Dispatcher.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            _dispatcher = dispatcher;
        }

        public void ShowView(Func<Window> windowGenerator) => _dispatcher.Invoke(() =>
        {
            _window?.Close();
            _window = windowGenerator();
            _window.Show();
        });

        public void Close() => _dispatcher.Invoke(() =>
        {
            _window?.Close();
            _window = null;
        });
    }
}
