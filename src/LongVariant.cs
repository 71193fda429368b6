/// <summary>
/// Holds a long value with a getter and setter, and reports its kind as Long.
/// </summary>
internal sealed class LongVariant : ExpressionBase
{
	private long _value;

	public long GetValue()
	{
		return this._value;
	}

	public void SetValue(long value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Long;
	}
}
