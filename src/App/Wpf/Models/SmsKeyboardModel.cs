/*
 * Model of the window where the guest's SMS code is entered. It sends the code as soon as it is
 * built, shows the resend countdown on the button, and reports through the callback whether the
 * entered code matched. The SMS timer is released when the window closes and the model is
 * disposed.
 */
using System;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Wpf.Base;
using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
    /// <summary>
    /// Подтверждение кодом из СМС: код отправляется гостю при открытии окна
    /// </summary>
    internal class SmsKeyboardModel : BaseModel
    {
        private readonly IViewManager _viewManager;
        private readonly Action<bool> _onChecked;
        private readonly SailPlaySmsHelper _smsHelper;
        private string _code = string.Empty;
        private string _resendButtonText;

        public SmsKeyboardModel(string phone, IViewManager viewManager, Action<bool> onChecked)
        {
            Phone = phone;
            _viewManager = viewManager;
            _onChecked = onChecked;
            // The helper calls this once a second from its timer; a positive count shows the
            // countdown, zero shows the send label.
            _smsHelper = new SailPlaySmsHelper(secondsLeft => ResendButtonText = secondsLeft > 0
                ? string.Format(CultureHelper.GetCultureString("string_seconds"), secondsLeft)
                : CultureHelper.GetCultureString("string_send_sms_code"));
            // Runs after Phone and the helper are set, since the send needs both.
            SendSmsCode();
        }

        public string Phone { get; }

        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged();
            }
        }

        public string ResendButtonText
        {
            get => _resendButtonText;
            set
            {
                _resendButtonText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Errors are only logged, so a failed send leaves the window open with the button text
        /// unchanged.
        /// </summary>
        public void SendSmsCode()
        {
            try
            {
                _smsHelper.SendAndGetSmsCode(Phone);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// The keyboard allows four characters, the length of the codes the helper sends;
        /// cancelling keeps the old text.
        /// </summary>
        public void ShowSmsCodeKeyboard()
            => Code = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_code_from_sms"), Code, 4);

        public void Confirm()
        {
            // The result is reported before the window closes, so the callback runs with the
            // window still open.
            _onChecked(_smsHelper.SmsCodeCheck(Code));
            ViewModel.Window.Close();
        }

        /// <summary>
        /// Cancelling closes without calling the callback.
        /// </summary>
        public void Cancel() => ViewModel.Window.Close();

        protected override void Dispose(bool disposing)
        {
            // Stops the countdown timer so it no longer calls back into a closed window.
            if (disposing)
                _smsHelper.Dispose();
            base.Dispose(disposing);
        }
    }
}
