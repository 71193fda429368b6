// Stand-in for the program's encrypted resource store, whose format is hidden: it keeps the
// entries in memory and writes no file.
using System;
using System.Collections.Generic;
using System.Drawing;

internal sealed class EncryptedResourceStore : IDisposable
{
	private readonly Dictionary<string, Bitmap> _bitmaps = new Dictionary<string, Bitmap>();
	private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

	public EncryptedResourceStore(string path)
	{
	}

	public void Add(string name, Bitmap bitmap)
	{
		this._bitmaps[name] = bitmap;
	}

	public void Add(string name, string text)
	{
		this._texts[name] = text;
	}

	public void Dispose()
	{
		foreach (Bitmap bitmap in this._bitmaps.Values)
			bitmap.Dispose();
		this._bitmaps.Clear();
	}
}
