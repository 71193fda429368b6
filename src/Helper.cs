/*
 * Cuts a rectangle out of a bitmap into a new bitmap with the same pixel format.
 */
using System.Drawing;

internal static class Helper
{
	internal static Bitmap ExtractSubRect(Bitmap source, Rectangle rect)
	{
		return source.Clone(rect, source.PixelFormat);
	}
}
