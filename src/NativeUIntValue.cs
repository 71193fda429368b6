using System;

internal sealed class NativeUIntValue : ExpressionBase
{
	private UIntPtr _checkData;

	public UIntPtr GetNativeValue()
	{
		return this._checkData;
	}

	public void SetNativeValue(UIntPtr value)
	{
		this._checkData = value;
	}

	public override ExpressionBase Clone()
	{
		NativeUIntValue consumerData = new NativeUIntValue();
		consumerData.SetNativeValue(this._checkData);
		consumerData.SetTargetType(base.GetTargetType());
		return consumerData;
	}

	public override object GetBoxedValue()
	{
		return this.GetNativeValue();
	}

	public override void SetValue(object csi)
	{
		this.SetNativeValue((UIntPtr)csi);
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
			this.SetNativeValue((UIntPtr)(uint)((UInt16Value)a).GetValue());
			break;
		case ValueKind.UInt:
			this.SetNativeValue((UIntPtr)((UInt32Value)a).GetValue());
			break;
		case ValueKind.Byte:
			this.SetNativeValue((UIntPtr)(ulong)((ByteVariant)a).GetValue());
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
