/*
 * Raises a callback event for its subscribers; Stop removes all of them at once.
 */
using System;

internal sealed class ModuleManager
{
	public event Action HostCallback;

	public void RaiseHostCallback()
	{
		Action copy = this.HostCallback;
		if (copy != null)
			copy();
	}

	public void Stop()
	{
		this.HostCallback = null;
	}
}
