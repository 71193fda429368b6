/// <summary>
/// Holds a ushort value with a getter and setter, and reports its kind as UShort.
/// </summary>
internal sealed class UInt16Value : ExpressionBase
{
	private ushort _value;

	public ushort GetValue()
	{
		return this._value;
	}

	public void SetValue(ushort value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.UShort;
	}
}
