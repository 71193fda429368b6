using System;

internal sealed class NativeUIntValue : ExpressionBase
{
	private UIntPtr _value;

	public UIntPtr GetNativeValue()
	{
		return this._value;
	}

	public void SetNativeValue(UIntPtr value)
	{
		this._value = value;
	}

	public override ExpressionBase Clone()
	{
		NativeUIntValue copy = new NativeUIntValue();
		copy.SetNativeValue(this._value);
		copy.SetTargetType(base.GetTargetType());
		return copy;
	}

	public override object GetBoxedValue()
	{
		return this.GetNativeValue();
	}

	public override void SetValue(object value)
	{
		this.SetNativeValue((UIntPtr)value);
	}

	public override ValueKind GetValueKind()
	{
		return ValueKind.NUInt;
	}

	public override ExpressionBase Combine(ExpressionBase a)
	{
		this.SetTargetType(a.GetTargetType());
		switch (a.GetValueKind())
		{
		case ValueKind.NUInt:
			this.SetNativeValue(((NativeUIntValue)a).GetNativeValue());
			break;
		case ValueKind.Boolean:
			this.SetNativeValue((UIntPtr)(uint)((BooleanNode)a).GetValue());
			break;
		case ValueKind.Long:
			this.SetNativeValue((UIntPtr)(ulong)((LongVariant)a).GetValue());
			break;
		case ValueKind.UShort:
			this.SetNativeValue((UIntPtr)((UInt16Value)a).GetValue());
			break;
		case ValueKind.UInt:
			this.SetNativeValue((UIntPtr)((UInt32Value)a).GetValue());
			break;
		case ValueKind.Byte:
			this.SetNativeValue((UIntPtr)((ByteVariant)a).GetValue());
			break;
		case ValueKind.ULong:
			this.SetNativeValue((UIntPtr)((UlongVariant)a).GetValue());
			break;
		case ValueKind.Char:
			this.SetNativeValue((UIntPtr)((BooleanVariant)a).GetValue());
			break;
		case ValueKind.Float:
			this.SetNativeValue((UIntPtr)(ulong)((FloatVariant)a).GetValue());
			break;
		case ValueKind.Enum:
			this.SetNativeValue(new UIntPtr(Convert.ToUInt64(((EnumNode)a).GetEnumValue())));
			break;
		case ValueKind.Double:
			this.SetNativeValue((UIntPtr)(ulong)((DoubleVariant)a).GetValue());
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
