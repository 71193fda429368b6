/// <summary>
/// Holds a bool value and reads it back as the integer 1 or 0; its kind is Boolean.
/// </summary>
internal sealed class BooleanNode : ExpressionBase
{
	private bool _value;

	public int GetValue()
	{
		return this._value ? 1 : 0;
	}

	public void SetValue(bool value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Boolean;
	}
}
