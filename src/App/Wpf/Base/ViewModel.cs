using System.Windows;

namespace SailPlayPlugin.App.Wpf.Base
{
    /// <summary>
    /// Окно, которое показывает модель
    /// </summary>
    public class ViewModel
    {
        /// <summary>
        /// Set by AttachTo and null before it. The keyboard dialogs use it as their owner.
        /// </summary>
        public Window Window { get; set; }
    }
}
