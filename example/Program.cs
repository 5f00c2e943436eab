using System;

namespace Dotlands.Example
{
    /// <summary>
    /// Starts Dotlands with the scene named by the first argument (default Menu), then reads one command a line
    /// and prints the screen after each.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            UnityEngine.Screen.width = 1440;
            UnityEngine.Screen.height = 2960;
            Host host = new Host(true);
            host.Start(args.Length > 0 ? args[0] : "Menu");
            Console.WriteLine(host.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                string problem = host.Run(line);
                if (problem != null)
                {
                    Console.WriteLine(problem);
                }
                Console.WriteLine(host.Screen());
            }
        }
    }
}
