/*
 * Base for the typed value holders: each subclass reports its ValueKind, and all of them inherit
 * the target type field. Combine, Clone, GetBoxedValue and SetValue(object) throw
 * NotSupportedException unless a subclass overrides them.
 */
using System;

internal abstract class ExpressionBase
{
	private Type _targetType;

	public Type GetTargetType()
	{
		return this._targetType;
	}

	public void SetTargetType(Type value)
	{
		this._targetType = value;
	}

	public abstract ValueKind GetValueKind();

	public virtual ExpressionBase Combine(ExpressionBase a)
	{
		throw new NotSupportedException();
	}

	public virtual ExpressionBase Clone()
	{
		throw new NotSupportedException();
	}

	public virtual object GetBoxedValue()
	{
		throw new NotSupportedException();
	}

	public virtual void SetValue(object value)
	{
		throw new NotSupportedException();
	}
}
