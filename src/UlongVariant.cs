/// <summary>
/// Holds a ulong value with a getter and setter, and reports its kind as ULong.
/// </summary>
internal sealed class UlongVariant : ExpressionBase
{
	private ulong _value;

	public ulong GetValue()
	{
		return this._value;
	}

	public void SetValue(ulong value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.ULong;
	}
}
