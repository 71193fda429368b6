/*
 * Rate-limits an action: IsReady answers true at most once per delay and restarts the timer each
 * time; passing ready as true lets the first read through at once.
 */
using System.Diagnostics;

internal sealed class AutoResetDelay
{
	private readonly int _delayMs;
	private readonly Stopwatch _watch = Stopwatch.StartNew();
	private bool _ready;

	public AutoResetDelay(int milliseconds, bool ready)
	{
		this._delayMs = milliseconds;
		this._ready = ready;
	}

	public bool IsReady
	{
		get
		{
			if (!this._ready && this._watch.ElapsedMilliseconds < this._delayMs)
				return false;
			this._ready = false;
			this._watch.Restart();
			return true;
		}
	}
}
