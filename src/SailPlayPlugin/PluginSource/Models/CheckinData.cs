using Awesome.Iiko.SailPlayClients.ResponceContent;

namespace SailPlayPlugin.App.Models
{
    /// <summary>
    /// Гость SailPlay, привязанный к заказу
    /// </summary>
    public class CheckinData
    {
        public string UserPhone { get; set; }
        public string OriginId { get; set; }
        public int TotalPoints { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public bool IsNeedSmsVerification { get; set; }

        public static CheckinData Parse(UserInfo userData, bool isNeedSmsVerification = false) => new()
        {
            UserPhone = userData.Phone,
            OriginId = userData.CardNumber,
            TotalPoints = userData.Points,
            FirstName = userData.FirstName,
            MiddleName = userData.MiddleName,
            IsNeedSmsVerification = isNeedSmsVerification,
        };
    }
}
