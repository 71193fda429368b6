// Stand-in for the program's link to its own server, which this source does not hold and which
// can't be had here: Start starts nothing and signs nobody in.
namespace Shared
{
    public static class ServiceGateway
    {
        public static void Start()
        {
        }
    }
}
