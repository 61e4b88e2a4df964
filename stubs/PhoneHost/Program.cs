// Stand-in for the phone (the host's part): starts the app named on the command line and reads
// one command a line from standard input (see Phone.Help), printing what changes.
//
//   PhoneHost APP.dll [--storage DIR]
using System;
using System.IO;
using System.Reflection;

namespace DorreTor.Stubs.PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PhoneHost APP.dll [--storage DIR]");
                return 2;
            }
            string app = Path.GetFullPath(args[0]);
            string storage = Path.Combine(Path.GetTempPath(), "phone-storage");
            for (int i = 1; i + 1 < args.Length; i++)
                if (args[i] == "--storage") storage = Path.GetFullPath(args[i + 1]);
            Phone.UseStorage(storage);
            var phone = new Phone(Assembly.LoadFrom(app), Console.Out) { ReadLine = Console.ReadLine };
            phone.Start();
            string line;
            while (!phone.Closed && (line = phone.NextLine()) != null)
                phone.Execute(line);
            phone.Quit();
            return 0;
        }
    }
}
