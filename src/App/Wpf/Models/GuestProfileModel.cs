/*
 * Backs the guest profile popup for a guest identified by the phone passed to the constructor. The
 * constructor fetches the guest's profile from PluginContext.UserClient and fills the name, gender
 * and birth date fields. The birth date is held as eight digits in ddMMyyyy order and converted
 * only when validated or saved. Each Show*Keyboard method edits one field through the on-screen
 * keyboard. Save sends all fields to UpdateUser keyed by phone. Without an order it then closes
 * the session; with one it re-reads the guest, stores check-in data on the order and shows the
 * order guest info view.
 */
using Awesome.Iiko.SailPlayClients.Models;
using Awesome.Iiko.SailPlayClients.Params;
using Resto.Front.Api;
using Ninject;
using Serilog;
using System;
using Resto.Front.Api.UI;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Helpers;
using Awesome.Iiko.SailPlayClients.Enums;
using SailPlayPlugin.App.Wpf.Views;
using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Models;
using Awesome.Iiko.SailPlayClients;

namespace SailPlayPlugin.App.Wpf.Models
{
    internal class GuestProfileModel : BaseModel
    {
        private string _birthDate = string.Empty;
        /// <summary>
        /// Female is the default, matching LoadUserInfo, which also maps an unset gender to Female.
        /// </summary>
        private Gender _gender = Gender.Female;
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _middleName = string.Empty;

        private readonly string _phone;
        /// <summary>
        /// Null means the popup was opened without an order, which changes how Save finishes.
        /// </summary>
        private readonly Guid? _orderId;
        private readonly IViewManager _viewManager;
        private readonly IOperationService _operationService;
        private readonly Action<Exception> _onError;

        /// <summary>
        /// Leaves every dependency null and loads nothing.
        /// </summary>
        public GuestProfileModel() { }
        public GuestProfileModel(string phone, Guid? orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
        {
            _phone = phone;
            _orderId = orderId;
            _viewManager = viewManager;
            _operationService = operationService;
            _onError = onError;
            this.LoadUserInfo();
        }

        public string BirthDate
        {
            get => _birthDate;
            set
            {
                if(_birthDate != value)
                {
                    _birthDate = value;
                    OnPropertyChanged();
                }
            }
        }
        public Gender Gender
        {
            get => _gender;
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged();
                }
            }
        }
        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged();
                }
            }
        }
        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged();
                }
            }
        }
        public string MiddleName
        {
            get => _middleName;
            set
            {
                if (_middleName != value)
                {
                    _middleName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Rearranges ddMMyyyy into yyyy-MM-dd by character position: "15031990" becomes
        /// "1990-03-15". A value shorter than eight characters throws IndexOutOfRangeException,
        /// which IsValidDate catches; null is returned when the date is empty.
        /// </summary>
        public string CorrectBirthDate => string.IsNullOrWhiteSpace(_birthDate) ? null :
            $"{this._birthDate[4]}{this._birthDate[5]}{this._birthDate[6]}{this._birthDate[7]}-{this._birthDate[2]}{this._birthDate[3]}-{this._birthDate[0]}{this._birthDate[1]}";

        /// <summary>
        /// Valid means exactly the eight-digit form of a real date before now; too-long input is
        /// rejected up front, and too-short input fails through CorrectBirthDate's indexing.
        /// </summary>
        public bool IsValidDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return false;
                else if (_birthDate.Length > 8)
                    return false;
                try
                {
                    // An impossible date such as "31022000" gives "2000-02-31" and fails here with
                    // FormatException.
                    var birthDate = DateTime.Parse(CorrectBirthDate);
                    var currentTime = DateTimeOffset.Now;
                    return birthDate < currentTime.DateTime;
                }
                catch(IndexOutOfRangeException)
                {
                    return false;
                }
                catch(FormatException)
                {
                    return false;
                }
            }
        }
        public void ShowBirthDateKeyboard()
        {
            try
            {
                // maxLength 10 leaves room for the dotted form dd.MM.yyyy, whose dots are stripped
                // next: "15.03.1990" becomes "15031990".
                var date = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_date_birth"), BirthDate, maxLength: 10);
                date = date?.Replace(".", "");
                // A null keyboard result keeps the previous value.
                BirthDate = date ?? BirthDate;
                if (!IsValidDate)
                {
                    // An invalid entry is reported and cleared rather than kept.
                    _operationService.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                    BirthDate = string.Empty;
                }
            }
            catch (Exception exc)
            {
                // This path reports through PluginContext.Operations rather than the injected
                // operation service.
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                Log.Error(exc, exc.Message);
                BirthDate = string.Empty;
            }
        }
        public void ShowFirstNameKeyboard()
        {
            try
            {
                FirstName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_name"), FirstName, maxLength: 25);
            }
            catch (Exception exc)
            {
                Log.Error(exc, exc.Message);
            }
        }
        public void ShowLastNameKeyboard()
        {
            try
            {
                LastName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_last_name"), LastName, maxLength: 25);
            }
            catch (Exception exc)
            {
                Log.Error(exc, exc.Message);
            }
        }
        public void ShowMiddleNameKeyboard()
        {
            try
            {
                MiddleName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_middle_name"), MiddleName, maxLength: 25);
            }
            catch (Exception exc)
            {
                Log.Error(exc, exc.Message);
            }
        }

        /// <summary>
        /// Bound to the gender buttons; each sets the value directly, so the setter raises the
        /// change notification only on an actual switch.
        /// </summary>
        public void MaleSelect() => Gender = Gender.Male;
        public void FemaleSelect() => Gender = Gender.Female;

        public void ClosePopUp()
        {
            try
            {
                // Same cancellation contract as the check-in popup: the callback receives
                // OperationCanceledException, then the session closes.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }
        public void Save()
        {
            try
            {
                // An empty birth date makes CorrectBirthDate null, so the birthday is sent as
                // null.
                var result = PluginContext.UserClient.UpdateUser(new(UserIdParam.Phone, this._phone), new()
                {
                    { UpdateUserParam.Birthday, this.CorrectBirthDate },
                    { UpdateUserParam.Surname, this.LastName },
                    { UpdateUserParam.Name, this.FirstName },
                    { UpdateUserParam.Patronymic, this.MiddleName },
                    { UpdateUserParam.Gender, this.Gender }
                })?.Data;
                // On failure the popup stays open with the entered values, so the cashier can
                // retry.
                if(result is null || result.Status != ResponseState.Success)
                {
                    _operationService.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_save_user_data"));
                    return;
                }

                if (_orderId == null)
                    PluginContext.ViewSession.Close();
                else
                {
                    var order = _operationService.GetOrderById(_orderId.Value);
                    // The guest is read back after the update, so the order's check-in data
                    // reflects the saved profile.
                    var userInfo = PluginContext.UserClient.GetUserInfo(new(UserIdParam.Phone, _phone)).Data;
                    if (userInfo is null || userInfo.Status != ResponseState.Success)
                    {
                        _operationService.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_save_user_data"));
                        return;
                    }
                    order.SetCheckinData(CheckinData.Parse(userInfo), _operationService);
                    PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId.Value, _viewManager, _operationService, _onError));
                }
            }
            catch (Exception exc)
            {
                // Exceptions are only logged, and the popup stays open.
                Log.Error(exc, exc.Message);
            }
        }

        private void LoadUserInfo()
        {
            // This runs outside any try block, so an exception from the client propagates out of
            // the constructor.
            var userInfo = PluginContext.UserClient.GetUserInfo(new(UserIdParam.Phone, this._phone)).Data;
            if(userInfo is null || userInfo.Status != ResponseState.Success)
            {
                _operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), _phone));
                return;
            }
            Gender = userInfo.Sex == Gender.NotSet ? Gender.Female : userInfo.Sex;
            FirstName = userInfo.FirstName;
            LastName = userInfo.LastName;
            MiddleName = userInfo.MiddleName;
            // Formatting as ddMMyyyy matches the character positions CorrectBirthDate expects.
            BirthDate = userInfo.BirthDate?.ToString("ddMMyyyy") ?? string.Empty;
        }
    }
}
