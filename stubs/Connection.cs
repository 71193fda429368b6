// Stand-in for the calls into the program's hidden code by hidden names: nobody is signed in,
// Invoke carries out nothing and InvokeFunc answers null.
internal sealed class Connection
{
	private static readonly Connection Instance = new Connection();

	internal static Connection GetInstance()
	{
		return Instance;
	}

	internal static object GetToken()
	{
		return null;
	}

	internal void Invoke(object token, string name, object[] args)
	{
	}

	internal object InvokeFunc(object token, string name, object[] args)
	{
		return null;
	}
}
