/*
 * Holds key and display name pairs for the SailPlay discount and payment systems, plus the PIN
 * constant used when authenticating credentials.
 */
namespace SailPlayPlugin
{
    public static class Consts
    {
        public const string SailPlayDiscountSystemKey = "sailplay discount";
        public const string SailPlayDiscountSystemName = "SailPlay discount";

        public const string SailPlaySystemKey = "sailplaypay";
        public const string SailPlaySystemName = "SailPlay Pay";
        //iiko User
        public const string IikoUserPin = "IIKO_USER_PIN";
    }
}
