/// <summary>
/// Abstract value holder that adds no members to ExpressionBase.
/// </summary>
internal abstract class ObjectBase : ExpressionBase
{
}
