using System.Drawing;

namespace Shared
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Moves R, G and B toward black by amount (c * (1 - amount)); alpha stays.
        /// </summary>
        public static Color B(this Color color, double amount)
        {
            return Color.FromArgb(color.A, (int) (color.R * (1 - amount)), (int) (color.G * (1 - amount)),
                (int) (color.B * (1 - amount)));
        }

        /// <summary>
        /// Moves R, G and B toward white by amount (c + (255 - c) * amount); alpha stays.
        /// </summary>
        public static Color W(this Color color, double amount)
        {
            return Color.FromArgb(color.A, (int) (color.R + (255 - color.R) * amount),
                (int) (color.G + (255 - color.G) * amount), (int) (color.B + (255 - color.B) * amount));
        }
    }
}
