using System;
using System.Windows;
using Resto.Front.Api.UI;

namespace SailPlayPlugin.App.Helpers
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// Клавиатура iiko поверх окна плагина; при отмене возвращается прежний текст
        /// </summary>
        public static string ShowKeyboard(IViewManager viewManager, Window window, string title, string text, int maxLength)
            => ShowOver(window, () => viewManager.ShowKeyboard(title, text ?? string.Empty, maxLength) ?? text);

        /// <summary>
        /// Показывает диалог iiko, на это время снимая с окна плагина признак «поверх всех окон»
        /// </summary>
        internal static T ShowOver<T>(Window window, Func<T> showDialog)
        {
            // Topmost is read and set on the window's dispatcher because the caller may be on
            // another thread.
            var topmost = window.Dispatcher.Invoke(() =>
            {
                var wasTopmost = window.Topmost;
                window.Topmost = false;
                return wasTopmost;
            });
            try
            {
                return showDialog();
            }
            finally
            {
                // Runs even when the dialog throws, so a topmost window is always made topmost
                // again.
                window.Dispatcher.Invoke(() => window.Topmost = topmost);
            }
        }
    }
}
