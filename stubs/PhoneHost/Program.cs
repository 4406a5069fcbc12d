// Stand-in for the Android head project that starts the app on a phone (not available here):
// a console program that starts it on the host platform and reads the user's commands.
using System;
using System.IO;

namespace PhoneHost
{
    /// <summary>
    /// Usage: PhoneHost --server URL [--data FOLDER]; commands are read from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null;
            string data = "phonehost-data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--server")
                {
                    server = args[i + 1];
                }
                else if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }

            var phone = new Phone(data);
            Console.Write(phone.Start(server));
            Console.WriteLine(phone.Execute("show"));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                Console.WriteLine("> " + line);
                Console.Write(phone.Execute(line));
            }
            return 0;
        }
    }
}
