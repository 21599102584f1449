// Stand-in for Android's launcher and the phone's screen and touch: `dotnet run --project stubs/Android.Host` starts the app
// as Android does, prints the screen after the start and after each input line read from standard input, and stops on
// quit or at the end of the input.
using System;

namespace Android.Host
{
    public static class Program
    {
        public static int Main()
        {
            using (var phone = Phone.Start(Phone.DefaultFilesDir))
            {
                Console.WriteLine(phone.Screen);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                        break;
                    Console.WriteLine();
                    Console.WriteLine("> " + line.Trim());
                    Console.WriteLine(phone.Do(line));
                }
            }
            return 0;
        }
    }
}
