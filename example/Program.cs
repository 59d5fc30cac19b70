using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the game (or, with "samples", the samples scene) and reads commands, one a line,
    /// until quit or the end of input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Launcher.Start(args.Length > 0 && args[0] == "samples");
            string line;
            while ((line = Console.ReadLine()) != null && Commands.Run(line, Console.Out))
            {
            }
            Engine.Quit();
            return 0;
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// A new application: the game's loader scene, which loads the game, or the samples.
        /// </summary>
        public static void Start(bool samples)
        {
            Engine.Reset();
            Engine.AddLayer("Default");
            Engine.AddLayer("Traffic");
            Engine.AddLayer("Civilian");
            Engine.AddShader("Standard");
            Engine.AddShader("Hidden/Post FX/Gulp");
            if (samples)
            {
                Engine.AddScene(0, Samples.Build);
            }
            else
            {
                GameScenes.Register();
            }
            Engine.LoadScene(0);
            Engine.Run(0.25f);
        }
    }
}
