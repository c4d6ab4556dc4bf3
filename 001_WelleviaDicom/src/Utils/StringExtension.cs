namespace Wellevia.Utils {
    #region StringExtension
    public static class StringExtension {
        /// <summary>
        /// Cuts the string to at most maxLength characters, for example a UID to its 64.
        /// </summary>
        public static string Truncate(this string value, int maxLength) {
            return (value.Length > maxLength) ? value.Substring(0, maxLength) : value;
        }
    }
    #endregion
}
