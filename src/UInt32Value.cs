/// <summary>
/// Holds a uint value with a getter and setter, and reports its kind as UInt.
/// </summary>
internal sealed class UInt32Value : ExpressionBase
{
	private uint _value;

	public uint GetValue()
	{
		return this._value;
	}

	public void SetValue(uint value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.UInt;
	}
}
