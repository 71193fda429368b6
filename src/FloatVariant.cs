/// <summary>
/// Holds a float value with a getter and setter, and reports its kind as Float.
/// </summary>
internal sealed class FloatVariant : ExpressionBase
{
	private float _value;

	public float GetValue()
	{
		return this._value;
	}

	public void SetValue(float value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Float;
	}
}
