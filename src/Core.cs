using System;
using System.Windows.Forms;

internal static class Core
{
	internal static Form CoreForm;

	// The program's sign-in check. Its sign-in service is not in this source, so nothing here sets it.
	internal static volatile bool IsAuthenticated;

	internal static void OnFatalError(Exception ex, string text)
	{
		Logger.Exception(text, ex);
	}
}
