// Stand-in for the program's hidden string table. Nothing is decoded: each string reads as its
// number's decimal text, so every caller still gets a distinct string.
using System.Globalization;

internal static class StringResolver
{
	internal static string ResolveString(int id)
	{
		return id.ToString(CultureInfo.InvariantCulture);
	}
}
