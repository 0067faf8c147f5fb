using System.Resources;

namespace SailPlayPlugin.App.Helpers
{
    public static class CultureHelper
    {
        /// <summary>
        /// The resources are found by this type's name. GetString returns null for an unknown key
        /// and follows the current UI culture.
        /// </summary>
        private static readonly ResourceManager Strings = new(typeof(CultureHelper));

        /// <summary>
        /// Текст для кассира по ключу из CultureHelper.resx
        /// </summary>
        public static string GetCultureString(string key) => Strings.GetString(key);
    }
}
