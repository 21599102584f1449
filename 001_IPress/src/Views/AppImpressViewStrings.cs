using System.Collections.Generic;

namespace IPress.Views
{
    /// <summary>
    /// The string table of <see cref="AppImpressView"/>: resource keys, row heights, casing and the binding path.
    /// </summary>
    internal static class AppImpressViewStrings
    {
        /// <summary>
        /// Lookups are exact. Every id that AppImpressView uses must have an entry here.
        /// </summary>
        private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            [-1892929283] = "PageBackgroundColor",
            [-1892910585] = "Auto",
            [-1892931690] = "*",
            [-1892936025] = "Impressum",
            [-1892931703] = "Upper",
            [-1892926398] = "HeaderLabelStyle",
            [-1892935497] = "ImpressumText",
            [-1892926214] = "LabelStyle",
            [-1892910580] = "Version",
        };

        /// <summary>
        /// An unknown id throws KeyNotFoundException; it never returns null.
        /// </summary>
        internal static string Get(int id)
        {
            return strings[id];
        }
    }
}
