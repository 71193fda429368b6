/*
 * A callback taking a server object, user name and password, returning an untyped result.
 */
namespace MinoVel
{
    public delegate object AuthWithServerDelegate(object authServer, string username, string password);
}
