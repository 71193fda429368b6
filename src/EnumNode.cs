/*
 * Holds an enum value, handed back as object, and reports its kind as Enum.
 */
using System;

internal sealed class EnumNode : ExpressionBase
{
	private Enum _value;

	public object GetEnumValue()
	{
		return this._value;
	}

	public void SetEnumValue(Enum value)
	{
		this._value = value;
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.Enum;
	}
}
