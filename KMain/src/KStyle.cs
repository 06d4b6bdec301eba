using System.Drawing;

namespace KMain
{
    /// <summary>
    /// The program's name, version and release date, and the colours of the current style. A
    /// program sets them once at start; every KForm and KButton paints with them.
    /// </summary>
    public static class KStyle
    {
        public enum K_STYLES { ORANGE, DARK_BLUE }
        public enum K_CATEGORY { UPLOAD }

        public static string K_PORGRAM_NAME = "";
        public static string K_PORGRAM_VERSION = "";
        public static string K_PORGRAM_RELEASE_DATE = "";

        public static Color K_STYLE_ERROR_COLOR = Color.FromArgb(192, 0, 0);
        public static Color K_STYE_BUTTON_NORMAL = Color.FromArgb(148, 149, 153);

        /// <summary>
        /// Colour of the title bar, the form border and a button under the mouse.
        /// </summary>
        internal static Color TitleColor = Color.FromArgb(240, 125, 0);

        public static void SetStyle(K_STYLES style, K_CATEGORY category)
        {
            if (style == K_STYLES.ORANGE)
            {
                TitleColor = Color.FromArgb(240, 125, 0);
                K_STYE_BUTTON_NORMAL = Color.FromArgb(148, 149, 153);
            }
            else
            {
                TitleColor = Color.FromArgb(0, 45, 98);
                K_STYE_BUTTON_NORMAL = Color.FromArgb(134, 134, 135);
            }
        }
    }
}
