using System;

internal sealed class Int32Value : ObjectBase
{
	private int _value;

	public int GetStoredValue()
	{
		return this._value;
	}

	public void SetStoredValue(int value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Int32;
	}

	public override ExpressionBase Combine(ExpressionBase a)
	{
		this.SetTargetType(a.GetTargetType());
		if (a.GetValueKind() != ValueKind.Int32)
		{
			throw new ArgumentOutOfRangeException();
		}
		this.SetStoredValue(((Int32Value)a).GetStoredValue());
		return this;
	}

	public override ExpressionBase Clone()
	{
		Int32Value copy = new Int32Value();
		copy.SetStoredValue(this._value);
		copy.SetTargetType(this.GetTargetType());
		return copy;
	}
}
