/*
 * Backs a popup that issues a new card to an account found by phone number, after the SMS code has
 * been confirmed. The fields, the countdown caption and the keyboard handling are the same as in
 * the registration model, and changing Phone again clears the code. NewCardRegistration checks
 * that the phone account exists, creates an account holding only the card, and merges it into the
 * phone account. With an order id it then re-reads the user and writes checkin data to the order.
 * It shows OrderGuestInfoView when first, last and middle names are all filled in, and
 * GuestProfileView otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Params;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Validators;
using SailPlayPlugin.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
    class NewCardModel : BaseModel
    {
        #region private fields

        /// <summary>
        /// Optional order for the card issue. When it is null, no checkin data is written and the
        /// flow always ends at GuestProfileView.
        /// </summary>
        public readonly Guid? _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        private readonly Action<Exception> _onError;
        private readonly SailPlaySmsHelper _smsHelper;

        /// <summary>
        /// Countdown in seconds, written by the SMS helper's callback and shown on the resend
        /// button.
        /// </summary>
        private int _numberSecondsBeforeSending;
        private string _phone;
        private string _code;
        private string _cardNumber;
        private string _resendButtonText;

        #endregion

        #region public props

        public int NumberSecondsBeforeSending
        {
            get => _numberSecondsBeforeSending;
            // A positive value formats "string_seconds" with the number, for example 15. Zero or a
            // negative value restores the default send-code caption.
            set
            {
                _numberSecondsBeforeSending = value;
                if (_numberSecondsBeforeSending > 0)
                {
                    ResendButtonText = string.Format(CultureHelper.GetCultureString("string_seconds"), _numberSecondsBeforeSending);
                }
                else
                {
                    ResendButtonText = SendSmsButtonDefaultText;
                }
                OnPropertyChanged();
            }
        }

        public string Phone
        {
            get => _phone;
            // Changing the number resets the countdown and clears Code, so a code sent to a
            // previous number cannot be reused.
            set
            {
                _phone = value;
                NumberSecondsBeforeSending = 0;
                Code = string.Empty;
                OnPropertyChanged();
            }
        }

        public string Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged();
            }
        }

        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                _cardNumber = value;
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

        private static string SendSmsButtonDefaultText => CultureHelper.GetCultureString("string_send_sms_code");

        #endregion

        /// <summary>
        /// Leaves the services and the helper unset; Dispose tolerates the null helper.
        /// </summary>
        public NewCardModel()
        {

        }

        public NewCardModel(Guid? orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;
            NumberSecondsBeforeSending = 0;
            _phone = string.Empty;
            _code = string.Empty;
            _cardNumber = string.Empty;
            ResendButtonText = SendSmsButtonDefaultText;
            // The helper pushes the remaining seconds through this callback into the bound
            // property.
            _smsHelper = new SailPlaySmsHelper(secondsLeft => NumberSecondsBeforeSending = secondsLeft);
        }

        /// <summary>
        /// Reports cancellation through _onError, and always closes the view session afterwards,
        /// even if the callback throws.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        public void ShowPhoneKeyboard()
        {
            try
            {
                // The "+" is removed before editing. If the keyboard throws, Phone is left as it
                // was and the error is only logged.
                Phone = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_phone_number_title"), Phone.Replace("+", ""), 12);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        public void ShowSmsCodeKeyboard()
        {
            try
            {
                Code = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_code_from_sms"), Code, 4);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        public void ShowCardNumberKeyboard()
        {
            try
            {
                CardNumber = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_card_number_title"), CardNumber, 10);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        public void ClearingInput()
        {
            // Goes through the Phone setter, so the code and the countdown are cleared too.
            Phone = string.Empty;
        }

        public void GoToBack()
        {
            if (!_orderId.HasValue)
            {
                ViewModel.Window.Close();
                return;
            }

            PluginContext.ViewSession.ShowView(() => Views.ActionSelectorView.Generator(_orderId.Value, _viewManager, _operationService, _onError));
        }

        public void NewCardRegistration()
        {
            try
            {
                // Unlike registration, this flow needs an existing account. A null response or a
                // status other than StatusOk stops with a "not found" message.
                var user = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone)).Data;
                if (!(user?.Status == ResponceStatus.StatusOk))
                {
                    _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_account_not_found_for_number"), _phone));
                    return;
                }

                // The card is first registered as an account of its own. A failure here is
                // reported as the card number being taken.
                var registerNewCardResult = PluginContext.UserClient.CreateUser(new Dictionary<UserIdParam, object>
                {
                    { UserIdParam.CardNumber, _cardNumber }
                }).Data;
                if (registerNewCardResult == null || registerNewCardResult.Status != ResponceStatus.StatusOk)
                {
                    _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_card_number_is_already_taken"), _cardNumber));
                    return;
                }

                // The card account is then merged into the phone account, so the card ends up on
                // the guest's existing account.
                var registerNewCardToUser = PluginContext.UserClient.MergeUsers(
                    new KeyValuePair<FromUserParam, object>(FromUserParam.CardNumber, _cardNumber),
                    new KeyValuePair<ToUserParam, object>(ToUserParam.Phone, _phone)).Data;
                if (registerNewCardToUser == null || registerNewCardToUser.Status != ResponceStatus.StatusOk)
                {
                    _operationService.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_register_new_guest_card"));
                    return;
                }

                user = registerNewCardToUser;
                _operationService.AddNotificationMessage(CultureHelper.GetCultureString("string_new_card_registered"));

                // With an order, the user is fetched again by phone after the merge, and checkin
                // data is built from that fresh record rather than from the merge response.
                if (_orderId.HasValue)
                {
                    var order = _operationService.GetOrderById(_orderId.Value);
                    user = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone)).Data;
                    if (user == null || user.Status != ResponceStatus.StatusOk)
                    {
                        _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), _phone));
                        return;
                    }
                    order.SetCheckinData(CheckinData.Parse(user), _operationService);
                }

                // Short-circuiting means the name fields are read only when an order id exists.
                // OrderGuestInfoView needs all three names to be non-blank, and any missing name
                // sends the guest to GuestProfileView to fill them in.
                if (_orderId.HasValue && !string.IsNullOrWhiteSpace(user.FirstName) && !string.IsNullOrWhiteSpace(user.LastName) &&
                    !string.IsNullOrWhiteSpace(user.MiddleName))
                    PluginContext.ViewSession.ShowView(() => Views.OrderGuestInfoView.Generator(_orderId.Value, _viewManager, _operationService, _onError));
                else
                    PluginContext.ViewSession.ShowView(() => Views.GuestProfileView.Generator(_phone, _orderId, _viewManager, _operationService, _onError));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_issue_new_card"), e.Message));
            }
        }

        public bool CanNewCardRegistration()
        {
            // The action is enabled only when the code is accepted by the helper and both the
            // phone and the card pass their validators; a card is mandatory here.
            return _smsHelper.SmsCodeCheck(_code) && new PhoneValidator().Validate(Phone).IsValid && new CardNumberValidator().Validate(CardNumber).IsValid;
        }

        public void SendSmsCode()
        {
            try
            {
                // Send failures are logged only, and the countdown comes from the helper's
                // callback.
                _smsHelper.SendAndGetSmsCode(_phone);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The SMS helper is disposed only on the managed path; the null check covers the
            // parameterless constructor.
            if (disposing)
                _smsHelper?.Dispose();

            base.Dispose(disposing);
        }
    }
}
