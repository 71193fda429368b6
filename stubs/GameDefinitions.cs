// Stand-ins for the loaders of the game's definitions, which live in the program's hidden
// resource store: nothing is loaded.
internal static class CoreInitializer
{
	internal static void Initialize()
	{
	}
}

internal static class DefinitionDB
{
	internal static void Initialize()
	{
	}
}

internal static class UnitData
{
	internal static void Initialize()
	{
	}
}

internal static class WallData
{
	internal static void Initialize()
	{
	}
}

internal static class BarracksData
{
	internal static void Initialize()
	{
	}
}
