using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Models;

namespace SailPlayPlugin.App.Wpf.Views
{
    /// <summary>
    /// Код из СМС: отправляет его гостю, принимает и отвечает, совпал ли он
    /// </summary>
    public partial class SmsKeyboardView
    {
        public SmsKeyboardView() => InitializeComponent();

        /// <summary>
        /// Creating the model sends the SMS at once, so every call sends the guest a new code.
        /// </summary>
        public static SmsKeyboardView Generator(string phone, IViewManager viewManager, Action<bool> onChecked)
            => new SmsKeyboardModel(phone, viewManager, onChecked).AttachTo(new SmsKeyboardView());
    }
}
