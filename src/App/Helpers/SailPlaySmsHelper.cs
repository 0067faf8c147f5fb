/*
 * Sends a four-digit confirmation code by SMS through SailPlay and checks the code the guest
 * enters. After a successful send a one-second timer counts down from 60 and reports each step to
 * the callback given at construction; while it runs, a new request for the same phone returns the
 * old code without sending.
 */
using System;
using System.Threading;
using Awesome.Iiko.SailPlayClients.Enums;

namespace SailPlayPlugin.App.Helpers
{
    /// <summary>
    /// Код подтверждения, отправленный гостю по СМС через SailPlay
    /// </summary>
    public class SailPlaySmsHelper : IDisposable
    {
        private const int SecondsBeforeResend = 60;
        /// <summary>
        /// Random is not thread-safe, so it is locked when drawing a code.
        /// </summary>
        private static readonly Random CodeGenerator = new();
        private readonly Action<int> _secondsLeft;
        /// <summary>
        /// Created stopped; it is started only after a successful send.
        /// </summary>
        private readonly Timer _timer;
        private string _phone;
        private string _code;
        private int _seconds;

        public SailPlaySmsHelper(Action<int> secondsLeft)
        {
            _secondsLeft = secondsLeft;
            _timer = new Timer(_ => CountDown());
        }

        /// <summary>
        /// Отправляет новый код; на тот же номер повторно не раньше, чем истечёт отсчёт
        /// </summary>
        public string SendAndGetSmsCode(string phone)
        {
            // A different phone, or a finished countdown, sends a new code at once.
            if (phone == _phone && _seconds > 0)
                return _code;
            string code;
            // Next(1000, 10000) gives 1000 to 9999, so codes always have four digits.
            lock (CodeGenerator)
                code = CodeGenerator.Next(1000, 10000).ToString();
            var result = PluginContext.SenderClient.SendSms(phone, string.Format(CultureHelper.GetCultureString("string_sms_code_text"), code)).Data;
            // On a failed send nothing is stored, so the previous code and countdown stay as they
            // were.
            if (result?.Status != ResponceStatus.Success)
                throw new InvalidOperationException($"SailPlay did not send the SMS code to {phone}: {result?.Message ?? "no answer"}");
            _phone = phone;
            _code = code;
            _seconds = SecondsBeforeResend;
            _secondsLeft(_seconds);
            // The first tick comes one second after the send, then once a second.
            _timer.Change(1000, 1000);
            return code;
        }

        /// <summary>
        /// Before any successful send no code matches.
        /// </summary>
        public bool SmsCodeCheck(string code) => _code != null && code == _code;

        private void CountDown()
        {
            if (_seconds <= 0)
                return;
            // At zero the timer stops, and the callback still gets 0 so the caller can show the
            // resend option.
            if (--_seconds == 0)
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            _secondsLeft(_seconds);
        }

        public void Dispose() => _timer.Dispose();
    }
}
