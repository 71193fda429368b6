/// <summary>
/// Names the kind of value each ExpressionBase subclass reports through GetValueKind.
/// </summary>
internal enum ValueKind
{
	Int32,
	NUInt,
	Boolean,
	Long,
	UShort,
	UInt,
	Byte,
	ULong,
	Char,
	Float,
	Enum,
	Double
}
