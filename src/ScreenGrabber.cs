/*
 * Captures a window's client area into a new 32-bit bitmap through PrintWindow. It returns null
 * when the size is zero or negative or when the print fails, and in the failure case it disposes
 * the bitmap first; the caller owns any returned bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CoC_Bot.Internals;

internal static class ScreenGrabber
{
	private const uint PW_CLIENTONLY = 1;

	internal static Bitmap CaptureWindow(IntPtr hwnd, int width, int height)
	{
		if (width <= 0 || height <= 0)
			return null;
		Bitmap shot = new Bitmap(width, height, PixelFormat.Format32bppRgb);
		bool printed;
		using (Graphics gfx = Graphics.FromImage(shot))
		{
			IntPtr hdc = gfx.GetHdc();
			printed = User32.PrintWindow(hwnd, hdc, PW_CLIENTONLY);
			gfx.ReleaseHdc(hdc);
		}
		if (printed)
			return shot;
		shot.Dispose();
		return null;
	}
}
