/*
 * Backs a WPF screen that shows a checked-in loyalty guest for one order and lets staff redeem
 * points, apply a promo code, add preferred products and move on to payment. The constructor reads
 * the check-in data and the order, sets points and the promo code, and then starts a chain of
 * background loaders for tags, product lists, actions, privileges and both histories. Each loader
 * writes through a property setter, so the view updates through OnPropertyChanged. Four panel
 * visibilities are kept mutually exclusive. GoToPaymentEditor writes the chosen points, gifts and
 * discount into the order through OperationService and then closes the shared window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Awesome.Iiko.SailPlayClients.ResponceContent;

using Resto.Front.Api;
using Resto.Front.Api.UI;

using SailPlayPlugin.App.Extensions;
using SailPlayPlugin.App.Extensions.Order;
using SailPlayPlugin.App.Helpers;
using SailPlayPlugin.App.Models;
using SailPlayPlugin.App.Wpf.Base;
using SailPlayPlugin.App.Wpf.Views;

using Serilog;

namespace SailPlayPlugin.App.Wpf.Models
{
	public class OrderGuestInfoModel : BaseModel
	{
		#region Private properties

		private readonly IViewManager _viewManager;
		private readonly Action<Exception> _onError;

		private Visibility _guestInfoVisibility;

		private int _ordersHistoryIndexView;
		private Visibility _ordersHistoryVisibility;
		private List<OrderHistory> _ordersHistoryList;
		private ObservableCollection<OrderHistory> _ordersHistoryView;

		private int _pointsHistoryIndexView;
		private Visibility _pointsHistoryVisibility;
		private List<PointsHistory> _pointsHistoryList;
		private ObservableCollection<PointsHistory> _pointsHistoryView;

		private Visibility _privilegeVisibility;
		private ObservableCollection<PrivilegeItem> _privilegeItemCollection;

		private string _phone;
		private string _name;
		private string _tags;
		private int _points;
		/// <summary>
		/// Upper limit for points redemption on this order, filled by LoadPointsMax and enforced by
		/// PointsActivate.
		/// </summary>
		private int _pointsMax;
		private int _balance;
		private bool _isPointsActivated;
		private bool _isPromocodeActivated;
		private Visibility _enabledBonusWriteOff;
		/// <summary>
		/// Set when a newline in the promo text triggers activation, so the next Promocode
		/// assignment takes the reset branch instead of storing the value.
		/// </summary>
		private bool _clear = false;

		private ObservableCollection<Product> _favoriteProductCollection;
		private ObservableCollection<Product> _recommendationProductCollection;
		private ObservableCollection<Product> _bonusProductCollection;
		private ObservableCollection<MarketingAction> _personalActionCollection;

		#endregion

		#region Public properties

		public CheckinData CheckinData { get; }

		public ObservableCollection<Product> FavoriteProductCollection
		{
			get => _favoriteProductCollection;
			set
			{
				// GetValidCollection always returns a new instance, so the reference check passes
				// and both notifications are raised on every assignment.
				var check = GetValidFavoriteProductCollection(value);
				if (check != _favoriteProductCollection)
				{
					_favoriteProductCollection = check;
					OnPropertyChanged("FavoriteProductCollection");
					OnPropertyChanged("IsFavoriteProductCollectionEmpty");
				}
			}
		}

		public ObservableCollection<Product> RecommendationProductCollection
		{
			get => _recommendationProductCollection;
			set
			{
				var check = GetValidRecommendationProductCollection(value);
				if (check != _recommendationProductCollection)
				{
					_recommendationProductCollection = check;
					OnPropertyChanged("RecommendationProductCollection");
					OnPropertyChanged("IsRecommendationProductCollectionEmpty");
				}
			}
		}

		public ObservableCollection<Product> BonusProductCollection
		{
			get => _bonusProductCollection;
			set
			{
				var check = GetValidRecommendationProductCollection(value);
				if (check != _bonusProductCollection)
				{
					_bonusProductCollection = check;
					OnPropertyChanged("BonusProductCollection");
					OnPropertyChanged("IsBonusProductCollectionEmpty");
				}
			}
		}

		public ObservableCollection<MarketingAction> PersonalActionCollection
		{
			get => _personalActionCollection;
			set
			{
				var check = GetValidPersonalActionCollection(value);
				if (check != _personalActionCollection)
				{
					_personalActionCollection = check;
					OnPropertyChanged("PersonalActionCollection");
					OnPropertyChanged("IsPersonalActionCollectionEmpty");
				}
			}
		}

		public bool IsFirstOrdersHistoryView
		{
			get
			{
				try
				{
					return OrdersHistoryIndexView > 0;
				}
				catch (Exception ex)
				{
					Log.Information(ex, ex.Message);
					return false;
				}
			}
		}
		public bool IsLastOrdersHistoryView
		{
			get
			{
				try
				{
					var count = _ordersHistoryList?.Count ?? 0;
					// Pages hold 7 items. For example, 15 entries give 15 / 7 = 2, so pages 0, 1
					// and 2 exist and page 2 holds one entry.
					return OrdersHistoryIndexView < count / 7;
				}
				catch (Exception ex)
				{
					Log.Information(ex, ex.Message);
					return false;
				}
			}
		}

		public bool IsFirstPointsHistoryView
		{
			get
			{
				try
				{
					return PointsHistoryIndexView > 0;
				}
				catch (Exception ex)
				{
					Log.Information(ex, ex.Message);
					return false;
				}
			}
		}
		public bool IsLastPointsHistoryView
		{
			get
			{
				try
				{
					var count = _pointsHistoryList?.Count ?? 0;
					return PointsHistoryIndexView < count / 7;
				}
				catch (Exception ex)
				{
					Log.Information(ex, ex.Message);
					return false;
				}
			}
		}

		public string Phone
		{
			get => _phone;
			set
			{
				if(_phone != value)
				{
					_phone = value;
					OnPropertyChanged("Phone");
				}
			} 
		}

		public string Name
		{
			get => _name;
			set
			{
				if(_name != value)
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public string Tags
		{
			get => _tags;
			set
			{
				if (_tags != value)
				{
					_tags = value;
					OnPropertyChanged("Tags");
				}
			}
		}

		public string Promocode
		{
			get => _promocode;
			set
			{
				// The assignment that follows a newline-triggered activation lands here. It sets
				// IsPromocodeActivated to false and strips the old code text from the incoming
				// value. For example, with _promocode "ABC" and value "ABCX", _promocode becomes
				// "X".
				if (_clear)
				{
					IsPromocodeActivated = false;
					if (_promocode?.Length > 0)
						_promocode = (value ?? "").Replace(_promocode, string.Empty);
					_clear = false;
				}
				else if ((value ?? "").Contains("\n"))
				{
					_clear = true;
					PromocodeActivate();
				}
				else
				{
					_promocode = value;
				}
				OnPropertyChanged("Promocode");
			}
		}

		public int Points
		{
			get => _points;
			set
			{
				if (_points != value)
				{
					_points = value;
					OnPropertyChanged("Points");
				}
				// Any assignment cancels activation, even with an unchanged value, so edited
				// points must be confirmed again through PointsActivate.
				IsPointsActivated = false;
			}
		}

		public int Balance
		{
			get => _balance;
			set
			{
				if (_balance != value)
				{
					_balance = value;
					OnPropertyChanged("Balance");
				}
			}
		}

		public bool IsPointsActivated
		{
			get => _isPointsActivated;
			set
			{
				if (_isPointsActivated != value)
				{
					_isPointsActivated = value;
					OnPropertyChanged("IsPointsActivated");
				}
			}
		}

		public bool IsPromocodeActivated
		{
			get => _isPromocodeActivated;
			set
			{
				if (_isPromocodeActivated != value)
				{
					_isPromocodeActivated = value;
					OnPropertyChanged("IsPromocodeActivated");
				}
				// Runs on every assignment, not only on change, so each assignment of false clears
				// the promo data stored on the order.
				var order = OperationService.GetOrderById(OrderId);
				if (!_isPromocodeActivated)
					order.ClearPromocodeData(OperationService);
			}
		}

		public Visibility EnabledBonusWriteOff
		{
			get => _enabledBonusWriteOff;
			set
			{
				if (_enabledBonusWriteOff != value)
				{
					_enabledBonusWriteOff = value;
					OnPropertyChanged("EnabledBonusWriteOff");
				}
			}
		}


		public Visibility GuestInfoVisibility
		{
			get => _guestInfoVisibility;
			set
			{
				if (_guestInfoVisibility != value)
				{
					_guestInfoVisibility = value;
					OnPropertyChanged("GuestInfoVisibility");
				}
				// Opening one panel collapses the other three. The recursion ends because setting
				// Collapsed does not cascade.
				if (_guestInfoVisibility == Visibility.Visible)
				{
					PointsHistoryVisibility = Visibility.Collapsed;
					OrdersHistoryVisibility = Visibility.Collapsed;
					PrivilegeVisibility = Visibility.Collapsed;
				}
			}
		}

		public int OrdersHistoryIndexView
		{
			get => _ordersHistoryIndexView;
			private set
			{
				try
				{
					if (_ordersHistoryIndexView != value)
					{
						_ordersHistoryIndexView = value;
						OnPropertyChanged("OrdersHistoryIndexView");
					}
					// Slices page `value` of 7 items: start at value * 7 and take min(7,
					// remaining). With 15 entries, page 2 gives GetRange(14, 1). The view is
					// rebuilt even when the index is unchanged, which lets the loaders refresh
					// page 0 after swapping the list.
					var i = value * 7;
					var count = _ordersHistoryList?.Count ?? 0;
					var j = (count - i) > 7 ? 7 : count - i;
					var view = _ordersHistoryList?.GetRange(i, j) ?? Enumerable.Empty<OrderHistory>().ToList();
					OrdersHistoryView = new ObservableCollection<OrderHistory>(view);
					OnPropertyChanged("IsFirstOrdersHistoryView");
					OnPropertyChanged("IsLastOrdersHistoryView");
				}
				catch (ArgumentOutOfRangeException)
				{
				}
				catch (ArgumentException)
				{
				}
			}
		}

		public Visibility OrdersHistoryVisibility
		{
			get => _ordersHistoryVisibility;
			set
			{
				if(_ordersHistoryVisibility != value)
				{
					_ordersHistoryVisibility = value;
					OnPropertyChanged("OrdersHistoryVisibility");
				}
				if (_ordersHistoryVisibility == Visibility.Visible)
				{
					PointsHistoryVisibility = Visibility.Collapsed;
					GuestInfoVisibility = Visibility.Collapsed;
					PrivilegeVisibility = Visibility.Collapsed;
				}
			}
		}

		public ObservableCollection<OrderHistory> OrdersHistoryView
		{
			get => _ordersHistoryView;
			private set
			{
				if (_ordersHistoryView != value)
				{
					_ordersHistoryView = value;
					OnPropertyChanged("OrdersHistoryView");
				}
			}
		}

		public int PointsHistoryIndexView
		{
			get => _pointsHistoryIndexView;
			private set
			{
				try
				{
					if (_pointsHistoryIndexView != value)
					{
						_pointsHistoryIndexView = value;
						OnPropertyChanged("PointsHistoryIndexView");
					}
					// Same 7-item paging as OrdersHistoryIndexView, applied to the points history
					// list.
					var i = value * 7;
					var count = _pointsHistoryList?.Count ?? 0;
					var j = (count - i) > 7 ? 7 : count - i;
					var view = _pointsHistoryList?.GetRange(i, j) ?? Enumerable.Empty<PointsHistory>().ToList();
					PointsHistoryView = new ObservableCollection<PointsHistory>(view);
					OnPropertyChanged("IsFirstPointsHistoryView");
					OnPropertyChanged("IsLastPointsHistoryView");
				}
				catch (ArgumentOutOfRangeException)
				{
				}
				catch (ArgumentException)
				{
				}
			}
		}

		public Visibility PointsHistoryVisibility 
		{ 
			get => _pointsHistoryVisibility;
			set
			{
				if (_pointsHistoryVisibility != value)
				{
					_pointsHistoryVisibility = value;
					OnPropertyChanged("PointsHistoryVisibility");
				}
				if (_pointsHistoryVisibility == Visibility.Visible)
				{
					OrdersHistoryVisibility = Visibility.Collapsed;
					GuestInfoVisibility = Visibility.Collapsed;
					PrivilegeVisibility = Visibility.Collapsed;
				}
			}
		}

		public ObservableCollection<PointsHistory> PointsHistoryView 
		{ 
			get => _pointsHistoryView;
			private set
			{
				if(_pointsHistoryView != value)
				{
					_pointsHistoryView = value;
					OnPropertyChanged("PointsHistoryView");
				}
			}
		}

		public Visibility PrivilegeVisibility
		{
			get => _privilegeVisibility;
			set
			{
				if (_privilegeVisibility != value)
				{
					_privilegeVisibility = value;
					OnPropertyChanged("PrivilegeVisibility");
				}
				if (_privilegeVisibility == Visibility.Visible)
				{
					PointsHistoryVisibility = Visibility.Collapsed;
					OrdersHistoryVisibility = Visibility.Collapsed;
					GuestInfoVisibility = Visibility.Collapsed;
				}
			}
		}

		public ObservableCollection<PrivilegeItem> PrivilegeItemCollection
		{
			get => _privilegeItemCollection;
			private set
			{
				if(_privilegeItemCollection != value)
				{
					_privilegeItemCollection = value;
					OnPropertyChanged("PrivilegeItemCollection");
				}
			}
		}

		public IOperationService OperationService { get; }

		public Guid OrderId { get; }

		#endregion

		#region To constructors

		/// <summary>
		/// Starts as empty rather than null so the Promocode setter and PromocodeActivate have text
		/// to work on before the order's code is read.
		/// </summary>
		private string _promocode = string.Empty;
		/// <summary>
		/// Parameterless constructor leaves OperationService and CheckinData null. Methods that
		/// check for null OperationService return early.
		/// </summary>
		public OrderGuestInfoModel() { }
		public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, IOperationService operationService, Action<Exception> onError)
		{
			OrderId = orderId;
			_viewManager = viewManager;
			OperationService = operationService;
			_onError = onError;
			// CheckinData is read once here, and all later loaders use this snapshot.
			CheckinData = OperationService.GetOrderById(OrderId).GetCheckinData();
			IsPointsActivated = false;
			var order = operationService.TryGetOrderById(orderId);
			// Goes through the Promocode setter. IsPromocodeActivated is then derived from it, and
			// a blank code clears the promo data on the order.
			Promocode = order.GetPromocodeData();
			IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
			GuestInfoVisibility = Visibility.Visible;
			EnabledBonusWriteOff = PluginContext.Config.EnabledBonusWriteOff ? Visibility.Visible : Visibility.Collapsed;
			// Runs synchronously before the window shows data. LoadPointsMax also sets the initial
			// Points to the maximum.
			LoadUserInfo();
			LoadPointsMax();
			try
			{
				// The loaders are started in this order on background threads, and each takes the
				// previous task as an unused argument. Each loader catches and logs its own
				// errors. This catch only covers scheduling the chain.
				Task.Run(LoadUserTags)
					.ContinueWith(LoadFavoriteProductCollection)
					.ContinueWith(LoadRecommendationProductCollection)
					.ContinueWith(LoadBonusProductCollection)
					.ContinueWith(LoadPersonalActionCollection)
					.ContinueWith(PrivilegeLoad)
					.ContinueWith(LoadOrderHistory)
					.ContinueWith(LoadPointsHistory);
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Loading secondary data failed: {ErrorMessage}", ex.Message);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses the id as a Guid and adds that product to the order as a preference product.
		/// Failures are logged and not rethrown.
		/// </summary>
		public void AddProduct(string productId)
		{
			try
			{
				if (OperationService == null)
					return;

				Guid.TryParse(productId, out var iikoProductId);
				OperationService.GetOrderById(OrderId).AddSailPlayPreferenceProduct(iikoProductId, OperationService);
			}
			catch (Exception ex)
			{
				Log.Error(ex, ex.Message);
			}
		}
		/// <summary>
		/// True only when OperationService exists and the parsed id names an active product. Any
		/// exception yields false.
		/// </summary>
		public bool CanAddProduct(string productId)
		{
			try
			{
				if (OperationService == null)
					return false;

				Guid.TryParse(productId, out var iikoProductId);
				var product = PluginContext.Operations.TryGetProductById(iikoProductId);
				if (product == null)
					return false;
				return product.IsActive;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void GoToBack()
		{
			try
			{
				// Replaces this view with the action selector for the same order, passing the same
				// view manager, service and error callback.
				PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(OrderId, _viewManager, OperationService, _onError));
			}
			catch (Exception ex)
			{
				Log.Error(ex, ex.Message);
			}
		}

		public void ClosePopUp()
		{
			try
			{
				// Reports cancellation through the error callback. The finally block closes the
				// window even if the callback throws.
				_onError?.Invoke(new OperationCanceledException());
			}
			finally
			{
				ViewModel.Window.Dispatcher.Invoke(() =>
				{
					ViewModel.Window.Close();
				});
			}
		}

		public void GoToPaymentEditor()
		{
			try
			{
				var order = OperationService.GetOrderById(OrderId);
				var checkinData = order.GetCheckinData();
				// For guests who need SMS verification, the main window is minimised while the
				// modal SMS keyboard runs, and it is restored in the finally block. An unconfirmed
				// code adds an error message and returns without touching the order or closing the
				// window.
				if (checkinData.IsNeedSmsVerification)
				{
					try
					{
						ViewModel.Window.Dispatcher.Invoke(() => 
						{
							ViewModel.Window.WindowState = WindowState.Minimized;
						});
						var isSmsCorrect = false;
						SmsKeyboardView.Generator(Phone, _viewManager, (isCorrect) => 
						{
							isSmsCorrect = isCorrect;
						}).ShowDialog();
						if (!isSmsCorrect)
						{
							OperationService.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_confirmed_for_payment_you_need_to_confirm"));
							return;
						}
					}
					finally
					{
						ViewModel.Window.Dispatcher.Invoke(() => 
						{
							ViewModel.Window.WindowState = WindowState.Normal;
						});
					}
				}
				_viewManager.ShowRetryCalcIfError(OperationService, order, ViewModel.Window);
				// Gifts are added before the discount. Points are passed only when activated,
				// otherwise 0.
				order.ProcessingAddingGiftsToOrder(OperationService).AddSailPlayDiscount(IsPointsActivated ? Points : 0, OperationService);
				try
				{
					// The model is disposed before the window closes, and the window closes even
					// if Dispose throws.
					Dispose();
				}
				finally
				{
					ViewModel.Window.Dispatcher.Invoke(() =>
					{
						ViewModel.Window.Close();
					});
				}
			}
			catch (InvalidOperationException ex)
			{
				Log.Information(ex.Message);
			}
			catch (Exception ex)
			{
				Log.Error(ex, ex.Message);
			}
		}
		
		public void ShowPointsKeyboard()
		{
			try
			{
				// The keyboard allows at most 6 characters. Non-numeric input or any failure sets
				// Points to 0, which also deactivates points through the setter.
				Points = int.Parse(KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_number_of_points_to_be_redeemed"), Points.ToString(), 6));
			}
			catch (FormatException)
			{
				Points = 0;
			}
			catch (Exception ex)
			{
				Log.Error(ex, ex.Message);
				Points = 0;
			}
		}
		public void ShowPromocodeKeyboard()
		{
			try
			{
				// At most 12 characters. The result passes through the Promocode setter, so a
				// trailing newline triggers activation.
				Promocode = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_promo_code"), Promocode, 12);
			}
			catch (Exception ex)
			{
				Log.Error(ex, ex.Message);
			}
		}

		public void PointsActivate()
		{
			// Toggles activation, and clamps only when switching on. For example, with a maximum
			// of 100 and Points of 150, an error message is shown and Points becomes 100. Setting
			// Points resets activation to false, and the toggle then turns it on.
			if (!IsPointsActivated && Points > _pointsMax)
			{
				OperationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_it_is_not_possible_to_write_off_more_points_for_order"), _pointsMax));
				Points = _pointsMax;
			}
			IsPointsActivated = !IsPointsActivated;
		}

		public void ClearPoints()
		{
			Points = 0;
			IsPointsActivated = false;
		}

		public void PromocodeActivate()
		{

			var order = OperationService.GetOrderById(OrderId);
			// Only activation is validated. The check uses the guest's phone, with a blank phone
			// passed as null. An invalid code returns without any change, while deactivation falls
			// through to the setter, which clears the order's promo data.
			if (!_isPromocodeActivated)
			{
				var userPhone = order.GetCheckinData()?.UserPhone;
				userPhone = string.IsNullOrWhiteSpace(userPhone) ? null : userPhone;
				if (PromocodeHelper.CheckPromocode(Promocode, userPhone))
				{
					order.SetPromocodeData(Promocode, OperationService);
				}
				else
				{
					return;
				}
			}
			IsPromocodeActivated = !_isPromocodeActivated;
		}

		public void RemovePromocode()
		{
			// Deactivates first so the order's promo data is cleared before the text is emptied.
			if (IsPromocodeActivated)
				IsPromocodeActivated = false;
			Promocode = string.Empty;
		}

		public void GuestInfoSelect() => GuestInfoVisibility = Visibility.Visible;

		/// <summary>
		/// Paging steps rely on the view's IsFirst/IsLast bindings to stay in range. An
		/// out-of-range page leaves the previous view shown.
		/// </summary>
		public void UpOrdersHistoryIndexView() => OrdersHistoryIndexView += 1;

		public void DownOrdersHistoryIndexView() => OrdersHistoryIndexView -= 1;

		public void OrdersHistorySelect() => OrdersHistoryVisibility = Visibility.Visible;

		public void UpPointsHistoryIndexView() => PointsHistoryIndexView += 1;

		public void DownPointsHistoryIndexView() => PointsHistoryIndexView -= 1;

		public void PointsHistorySelect() => PointsHistoryVisibility = Visibility.Visible;

		public void PrivilegeSelect() => PrivilegeVisibility = Visibility.Visible;

		#endregion

		#region Private

		#region Helpers

		private async Task PrivilegeLoad(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// A single "loading" item is shown first and is then replaced with the real
					// privileges. If the fetch fails, the placeholder remains.
					PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(new List<PrivilegeItem> { new PrivilegeItem { Description = CultureHelper.GetCultureString("string_loading") } });
					PrivilegeItemCollection = new ObservableCollection<PrivilegeItem>(CheckinData.GetPrivilege());
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to load privileges: {ErrorMessage}", ex.Message);
				}
			});
		}

		private async Task LoadPointsHistory(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// The placeholder row shows "loading" on page 0 until the real history
					// replaces the list. Page 0 is then set again to re-slice the new list.
					_pointsHistoryList = new List<PointsHistory> { new PointsHistory { Description = $"                        {CultureHelper.GetCultureString("string_loading")}" } };
					PointsHistoryIndexView = 0;
					_pointsHistoryList = CheckinData.GetPointsHistory().ToList();
					PointsHistoryIndexView = 0;
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to load bonus history: {ErrorMessage}", ex.Message);
				}
			});
		}

		private async Task LoadOrderHistory(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// Same placeholder-then-data sequence as the points history, using OrderNum to
					// carry the "loading" text.
					_ordersHistoryList = new List<OrderHistory> { new OrderHistory { OrderNum = CultureHelper.GetCultureString("string_loading") } };
					OrdersHistoryIndexView = 0;
					_ordersHistoryList = CheckinData.GetOrdersHistory().ToList();
					OrdersHistoryIndexView = 0;
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to load operation history: {ErrorMessage}", ex.Message);
				}
			});
		}
		private async Task LoadUserTags()
		{
			await Task.Run(() =>
			{
				try
				{
					// Tags are shown one per line. On failure, a "no tags" text replaces the
					// loading text.
					Tags = CultureHelper.GetCultureString("string_loading");
					Tags = string.Join("\n", CheckinData.GetTags());
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to get user tags: {ErrorMessage}", ex.Message);
					Tags = CultureHelper.GetCultureString("string_no_tags");
				}
			});
		}

		private void LoadUserInfo()
		{
			try
			{
				Phone = CheckinData.UserPhone;
				// The displayed name joins the first and middle names with a space.
				Name = $"{CheckinData.FirstName} {CheckinData.MiddleName}";
				Balance = CheckinData.TotalPoints;
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Failed to get user information: {ErrorMessage}", ex.Message);
			}
		}

		private void LoadPointsMax()
		{
			// Runs the marketing calculation for the order to get the redeemable maximum, with 0
			// when any part of the result is null.
			var calcData = OperationService.GetOrderById(OrderId).MarketingActionCalc(OperationService).GetMarketingActionCalcData();
			_pointsMax = calcData?.Cart?.TotalDiscountPointsMaxForUser ?? 0;
			// Points outside 1..max default to the maximum. For example, with a maximum of 0,
			// Points becomes 0.
			if (Points > _pointsMax || Points <= 0)
			{
				Points = _pointsMax;
			}
		}

		private async Task LoadFavoriteProductCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					// Leaves the collection unset when there is no check-in data. The same guard
					// is used in the loaders below.
					if (CheckinData == null)
						return;
					FavoriteProductCollection = new ObservableCollection<Product>(CheckinData.GetFavoriteProducts());
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
				}
			});
		}
		private async Task LoadRecommendationProductCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					if (CheckinData == null)
						return;
					RecommendationProductCollection = new ObservableCollection<Product>(CheckinData.GetRecommendationProducts());
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
				}
			});
		}
		private async Task LoadBonusProductCollection(Task task)
		{
			await Task.Run(() =>
			{
				try
				{
					if (CheckinData == null)
						return;
					BonusProductCollection = new ObservableCollection<Product>(CheckinData.GetBonusProducts());
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
				}
			});
		}
		private async Task LoadPersonalActionCollection(Task task)
		{
			await Task.Run(() => 
			{
				try
				{
					if (CheckinData == null)
						return;
					PersonalActionCollection = new ObservableCollection<MarketingAction>(CheckinData.GetPersonalActions());
				}
				catch (Exception ex)
				{
					Log.Error(ex, "Failed to get dish collection: {ErrorMessage}", ex.Message);
				}
			});
		}

		private ObservableCollection<Product> GetValidFavoriteProductCollection(ObservableCollection<Product> collection)
			=> GetValidCollection(collection, 3, () => new Product { Name = null });

		private ObservableCollection<Product> GetValidRecommendationProductCollection(ObservableCollection<Product> collection)
			=> GetValidCollection(collection, 3, () => new Product { Name = null });

		private ObservableCollection<MarketingAction> GetValidPersonalActionCollection(ObservableCollection<MarketingAction> collection)
			=> GetValidCollection(collection, 3, () => new MarketingAction { Description = null });

		/// <summary>
		/// Gives the view exactly maxCount items. With null treated as empty, a list of 1 and
		/// maxCount 3 yields the item plus 2 generated placeholders, while a list of 5 keeps the
		/// first 3. Any exception returns an empty collection.
		/// </summary>
		private ObservableCollection<T> GetValidCollection<T>(ObservableCollection<T> collection, int maxCount, Func<T> emptyItemGenerator)
		{
			try
			{
				collection = collection ?? new ObservableCollection<T>();
				if (collection.Count < maxCount)
				{
					var result = new ObservableCollection<T>(collection);
					// The bound uses the original collection's Count, which stays fixed because
					// items are added to the copy.
					for (int i = 0; i < maxCount - (collection.Count); i++)
					{
						result.Add(emptyItemGenerator.Invoke());
					}
					return result;
				}
				return new ObservableCollection<T>(collection.Take(maxCount));
			}
			catch(Exception ex)
			{
				Log.Error(ex, "An error occurred while generating the correct collection for preferences: {ErrorMessage}", ex.Message);
				return new ObservableCollection<T>();
			}
		}

		#endregion
		#endregion
	}
}
