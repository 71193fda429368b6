/*
 * Keeps one static window handle, replaced by each SetHandle call.
 */
using System;

internal static class Input
{
	private static IntPtr _handle;

	internal static void SetHandle(IntPtr value)
	{
		_handle = value;
	}
}
