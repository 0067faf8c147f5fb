using System.Windows;

namespace SailPlayPlugin.App.Interfaces
{
    /// <summary>
    /// Every member has a setter, so an implementation must allow each setting to be changed as
    /// well as read.
    /// </summary>
    public interface IPluginConfig
    {
        /// <summary>
        /// Значение истино, при использовании верификации входа по номеру телефона через код полученный по смс.
        /// При этом следует понимать, что каждая проверка будет проходить не бесшовно, до 3 секунд проверки.
        /// </summary>
        bool IsEnabledPhoneCheckinSmsVerefication { get; set; }

        /// <summary>
        /// Значение истино, усли использовать отправку данных в кассу SailPlay
        /// </summary>
        bool EnabledChequeProcessor { get; set; }

        /// <summary>
        /// Значение истино, если использовать списание баллов в счёт оплаты заказа
        /// </summary>
        bool EnabledBonusWriteOff { get; set; }

        /// <summary>
        /// Значение истино, если используется расширенное логирование для отладки плагина
        /// </summary>
        bool IsEnabledExtendedLogging { get; set; }

        /// <summary>
        /// Пин-код для входа в аккаунт SailPlay
        /// </summary>
        int PinCode { get; set; }

        /// <summary>
        /// Идентификатор отдела компании SailPlay
        /// </summary>
        int StoreDepartmentId { get; set; }

        /// <summary>
        /// Ключ доступа для отдела компании SailPlay
        /// </summary>
        int StoreDepartmentKey { get; set; }

        /// <summary>
        /// Сервер, к которому будет идти подключение (например: http://sailplaygate.com/api/)
        /// </summary>
        string SailPlayServer { get; set; }

        /// <summary>
        /// Сервер обновления
        /// </summary>
        string UpdateServer { get; set; }
    }
}
