/// <summary>
/// Holds a byte value with a getter and setter, and reports its kind as Byte.
/// </summary>
internal sealed class ByteVariant : ExpressionBase
{
	private byte _value;

	public byte GetValue()
	{
		return this._value;
	}

	public void SetValue(byte value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Byte;
	}
}
