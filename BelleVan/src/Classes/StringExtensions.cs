namespace BelleVan.Classes
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Puts the given decimal separator in place of every '.' and ',' of a typed number.
        /// </summary>
        internal static string ReplaceSeparator(this string text, string separator)
        {
            return text.Replace(".", separator).Replace(",", separator);
        }
    }
}
