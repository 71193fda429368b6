/// <summary>
/// Process-wide shutdown flag, volatile so every thread sees its change at once.
/// </summary>
internal static class SessionGuard
{
	internal static volatile bool IsShuttingDown;
}
