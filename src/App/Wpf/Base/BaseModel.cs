using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace SailPlayPlugin.App.Wpf.Base
{
    public class BaseModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ViewModel ViewModel { get; } = new();

        /// <summary>
        /// Команда для представления: вызывает метод модели по имени, а метод Can&lt;имя&gt;, если он есть, разрешает её
        /// </summary>
        public ICommand this[string methodName] => new MethodCommand(this, methodName);

        /// <summary>
        /// Делает модель контекстом окна; с закрытием окна модель освобождается
        /// </summary>
        public TWindow AttachTo<TWindow>(TWindow window) where TWindow : Window
        {
            window.DataContext = this;
            ViewModel.Window = window;
            // Closing the window disposes the model, so overrides of Dispose(bool) release timers
            // and helpers.
            window.Closed += (sender, args) => Dispose();
            return window;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Override to release resources. Dispose() calls it with true.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }
}
