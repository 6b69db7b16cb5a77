// Stand-in for the phone: starts the app and reads a person's commands (see README).
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
