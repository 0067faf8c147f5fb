/*
 * Backs the order check-in popup, where the cashier identifies a guest by phone number or by card
 * number, but not both at once. The constructor pre-fills one field from check-in data already
 * stored on the order. Entering a value in one field disables the other, and an empty keyboard
 * result or ClearingInputs unlocks both again. GoToUserInfo looks the guest up through
 * PluginContext.UserClient, with phone taking precedence over card number. On success it stores
 * the parsed result on the order and switches the view session to the guest info view; on failure
 * it posts an error message and stays on this view.
 */
using Awesome.Iiko.SailPlayClients.Enums;
using Awesome.Iiko.SailPlayClients.Params;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;
using System;

namespace SailPlayPlugin.App.Wpf.Models
{
    internal class GuestCheckinModel : BaseModel
    {
        private string _phone = string.Empty;
        private string _cardNumber = string.Empty;
        private bool _isPhoneEnabled = true;
        private bool _isCardNumberEnabled = true;
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Leaves every dependency null; LoadCheckinData returns early in that state because
        /// _operationService is null.
        /// </summary>
        public GuestCheckinModel() { }
        public GuestCheckinModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;
            // Runs during construction, so a previously attached guest is already shown when the
            // view binds.
            LoadCheckinData();
        }

        public void LoadCheckinData() 
        {
            IOrder order = null;
            try
            {
                if (_operationService is null)
                    return;
                order = _operationService.GetOrderById(_orderId);
                var data = order.GetCheckinData();
                if (data is null)
                    return;

                // The phone wins over OriginId, so only one field is pre-filled and the other is
                // left disabled by the setter.
                if (!string.IsNullOrWhiteSpace(data.UserPhone))
                {
                    Phone = data.UserPhone;
                    return;
                }

                if (!string.IsNullOrWhiteSpace(data.OriginId))
                {
                    CardNumber = data.OriginId;
                    return;
                }
            }
            catch(Exception exc)
            {
                // The order is null here when GetOrderById itself threw, hence the
                // null-conditional reads.
                Log.Error(exc, "An error occurred while loading user data attached to order {OrderNum}:{OrderId}: {ErrorMessage}", order?.Number, order?.Id, exc.Message);
            }
        }

        public string Phone
        {
            get => _phone;
            set { 
                // Plus signs are removed before the comparison, so "+79..." and "79..." count as
                // the same value.
                string newValue = value.Replace("+", "");
                if (!_phone.Equals(newValue))
                {
                    _phone = newValue;
                    // Example: "791234567890" (12 chars, starts with "79") is cut to
                    // "79123456789"; numbers not starting with "79" are kept whole.
                    if (_phone.Length > 11 && _phone[0] == '7' && _phone[1] == '9')
                        _phone = _phone.Substring(0, 11);
                    // Any change, including clearing to empty, locks the card field; only the
                    // callers below unlock it.
                    IsCardNumberEnabled = false;
                    OnPropertyChanged();
                }
            }
        }
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                if (!_cardNumber.Equals(value))
                {
                    _cardNumber = value;
                    IsPhoneEnabled = false;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsPhoneEnabled
        {
            get => _isPhoneEnabled;
            set
            {
                if(!_isPhoneEnabled.Equals(value))
                {
                    _isPhoneEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        public bool IsCardNumberEnabled
        {
            get => _isCardNumberEnabled;
            set
            {
                if (!_isCardNumberEnabled.Equals(value))
                {
                    _isCardNumberEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public void ShowPhoneKeyboard()
        {
            try
            {
                // The keyboard is seeded without a plus sign, and any plus typed back in is
                // stripped by the setter.
                Phone = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_phone_number_title"), Phone.Replace("+", ""), maxLength: 12);
                // An empty result means the guest chose neither option, so both inputs become
                // available again.
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch(Exception exc)
            {
                Log.Error(exc, exc.Message);
            }
        }
        public void ShowCardNumberKeyboard()
        {
            try
            {
                CardNumber = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_card_number_title"), CardNumber, maxLength: 10);
                // Same unlock rule as for the phone: an empty card number frees both fields.
                if (string.IsNullOrWhiteSpace(CardNumber))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, exc.Message);
            }
        }
        public void ClearingInputs()
        {
            Phone = string.Empty;
            CardNumber = string.Empty;
            // The flags must be set after both values, because each setter above disables the
            // other field.
            IsPhoneEnabled = true;
            IsCardNumberEnabled = true;
        }

        public void GoToBackPopUp()
        {
            // Rebuilds the action selector with the same order and dependencies, replacing this
            // view in the session.
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, _viewManager, _operationService, _onError));
        }
        public void ClosePopUp()
        {
            try
            {
                // The cancellation is reported to the caller through the callback, and the finally
                // block still closes the session if the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        public void GoToUserInfo()
        {
            var order = _operationService.GetOrderById(_orderId);
            if(!string.IsNullOrWhiteSpace(Phone))
            {
                var userInfo = PluginContext.UserClient.GetUserInfo(new(UserIdParam.Phone, Phone)).Data;
                if (userInfo is null || userInfo.Status != ResponseState.Success)
                {
                    _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), Phone));
                    return;
                }
                // Only the phone path passes the SMS verification setting to CheckinData.Parse;
                // the card path below uses the default.
                order.SetCheckinData(CheckinData.Parse(userInfo, PluginContext.Config.IsEnabledPhoneCheckinSmsVerefication), _operationService);
            }
            else if (!string.IsNullOrWhiteSpace(CardNumber))
            {
                var userInfo = PluginContext.UserClient.GetUserInfo(new(UserIdParam.CardNumber, CardNumber)).Data;
                if (userInfo is null || userInfo.Status != ResponseState.Success)
                {
                    _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), CardNumber));
                    return;
                }
                order.SetCheckinData(CheckinData.Parse(userInfo), _operationService);
            }
            else
            {
                _operationService.AddErrorMessage(CultureHelper.GetCultureString("string_you_must_enter_phone_or_card_number"));
                return;
            }
            // Reached only after check-in data was stored on the order; every failure branch
            // returns before it.
            PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId, _viewManager, _operationService, _onError));
        }
    }
}
