/// <summary>
/// Holds a double value with a getter and setter, and reports its kind as Double.
/// </summary>
internal sealed class DoubleVariant : ExpressionBase
{
	private double _value;

	public double GetValue()
	{
		return this._value;
	}

	public void SetValue(double value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Double;
	}
}
