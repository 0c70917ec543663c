// Stands in for the Unity player's executable: starts the scene, reads typed commands and prints what they show.
using System;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var data = Application.persistentDataPath;

            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else
                {
                    Console.WriteLine("usage: Player [--data FOLDER]   (FOLDER stands in for persistentDataPath; default " + data + ")");
                    Console.WriteLine(Session.Help);
                    return args[i] == "--help" ? 0 : 1;
                }
            }

            var session = new Session(data);
            var echo = Console.IsInputRedirected;

            if (!echo)
            {
                Console.WriteLine(Session.Help);
                Console.WriteLine(session.Screen());
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }

                var output = session.Execute(line);
                if (output.Length > 0)
                {
                    Console.WriteLine(output);
                }

                if (line.Trim() == "quit")
                {
                    return Exit(session);
                }
            }

            Console.WriteLine(session.Execute("quit"));
            return Exit(session);
        }

        /// <summary>
        /// Frames run faster than real time, so the log posts still in flight get a moment to leave.
        /// </summary>
        private static int Exit(Session session)
        {
            if (session.Posted)
            {
                Thread.Sleep(1000);
            }

            return 0;
        }
    }
}
