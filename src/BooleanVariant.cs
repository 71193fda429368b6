/// <summary>
/// Holds a char value with a getter and setter, and reports its kind as Char.
/// </summary>
internal sealed class BooleanVariant : ExpressionBase
{
	private char _value;

	public char GetValue()
	{
		return this._value;
	}

	public void SetValue(char value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Char;
	}
}
