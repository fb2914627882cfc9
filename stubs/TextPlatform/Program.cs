// Stands in for the Android head's MainActivity: starts the app on the phone stand-in and takes the user's commands.
using System;

namespace TextPlatform
{
    /// <summary>
    /// The phone stand-in's program: shows the app's screen and reads one command a line until quit.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the app, then runs the commands read from standard input.
        /// </summary>
        public static void Main()
        {
            Phone.Init();
            Console.WriteLine(Phone.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                {
                    break;
                }

                if (line.Length == 0)
                {
                    continue;
                }

                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }

                Console.WriteLine(Phone.Run(line));
            }
        }
    }
}
