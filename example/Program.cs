using System;
using UnityEngine;

namespace DungeonPark.Example
{
    /// <summary>
    /// Starts the game headless: registers the scenes and assets of the start, builds the first scene,
    /// serves the server's answers from the server folder and steps frames until the home state is reached.
    /// </summary>
    public static class Program
    {
        private const float TimeLimit = 120f;

        public static int Main(string[] args)
        {
            Host.Reset();
            StartScenes.Register(StartScenes.DefaultServerFolder);
            StartScenes.Start();

            bool reached = Host.Run(TimeLimit, StartScenes.HomeStateReached);

            if (!reached)
            {
                Console.Error.WriteLine("The home state was not reached after " + TimeLimit + " s");
                return 1;
            }

            Console.WriteLine("Home state reached after " + Time.realtimeSinceStartup.ToString("0.0") + " s");
            return 0;
        }
    }
}
