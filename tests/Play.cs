using System;
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the example's game or samples with PlayerPrefs of its own and types commands into
    /// it, as a user does; the output holds the command's answers and the log.
    /// </summary>
    static class Play
    {
        public static string PrefsFile;

        public static void Start(bool samples = false, bool keepPrefs = false)
        {
            if (!keepPrefs)
                PrefsFile = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
            Store.Paid = false;
            Run(() => Launcher.Start(samples));
        }

        public static string Type(params string[] commands)
        {
            return Run(() =>
            {
                foreach (var command in commands)
                    Commands.Run(command, Console.Out);
            });
        }

        static string Run(Action action)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.DoesNotContain("Exception:", output.ToString());
            return output.ToString();
        }

        public static T Find<T>(string name) where T : Component
        {
            return Array.Find(Engine.SceneObjects(), o => o.name == name).GetComponent<T>();
        }
    }
}
