/*
 * A set whose members expire after a per-item number of seconds, measured against local
 * DateTime.Now. Adding an item again replaces its expiry. Contains removes an entry it finds
 * expired, and both methods lock the dictionary.
 */
using System;
using System.Collections.Generic;

internal sealed class TimedSet<T>
{
	private readonly Dictionary<T, DateTime> _expiries = new Dictionary<T, DateTime>();

	public void Add(T item, double seconds)
	{
		lock (this._expiries)
		{
			this._expiries[item] = DateTime.Now.AddSeconds(seconds);
		}
	}

	public bool Contains(T item)
	{
		lock (this._expiries)
		{
			DateTime expiry;
			if (!this._expiries.TryGetValue(item, out expiry))
				return false;
			if (expiry > DateTime.Now)
				return true;
			this._expiries.Remove(item);
			return false;
		}
	}
}
