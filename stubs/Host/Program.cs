// Stand-in for the phone: starts the app and reads a person's commands (see README).
//   dotnet run --project stubs/Host -- --api http://127.0.0.1:5080/api/Cleints/Cleints/ --data <dir>
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string api = "http://127.0.0.1:5080/api/Cleints/Cleints/";
            string data = Path.Combine(Path.GetTempPath(), "welnolin-phone");
            // Arguments are read in pairs, so a trailing flag without a value is ignored, while
            // any unknown flag ends the host with exit code 2.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--api")
                    api = args[i + 1];
                else if (args[i] == "--data")
                    data = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: Host [--api <url>] [--data <dir>]");
                    return 2;
                }
            }
            var stdout = Console.Out;
            using (var phone = Phone.Start(() => new WelnoLin.App(), api, data))
            {
                stdout.Write(phone.TakeOutput());
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    stdout.Write(phone.Run(line));
                    stdout.Flush();
                }
            }
            return 0;
        }
    }
}
