using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the example's game or samples and types commands into it, as a user does. Each
    /// start gets PlayerPrefs of its own, filled from "Key=Value" pairs; the output holds the
    /// commands' answers and the log, which must hold no exception.
    /// </summary>
    static class Play
    {
        static string s_PrefsFile;

        public static string Start(params string[] prefs)
        {
            s_PrefsFile = Path.GetTempFileName();
            File.WriteAllLines(s_PrefsFile, prefs.Select(p => p.Split('=')).Select(p => p[0] + (int.TryParse(p[1], out _) ? "\tint\t" : "\tstring\t") + p[1]));
            return Restart();
        }

        /// <summary>
        /// Quits and starts the game again on the same PlayerPrefs.
        /// </summary>
        public static string Restart(bool samples = false)
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", s_PrefsFile);
            Store.Paid = false;
            UnityEngine.Random.InitState(7);
            return Run(() => Launcher.Start(samples));
        }

        public static string Samples()
        {
            s_PrefsFile = Path.GetTempFileName();
            return Restart(true);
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

        public static GameObject Object(string name)
        {
            return Engine.SceneObjects().OrderBy(o => o.activeInHierarchy ? 0 : 1).First(o => o.name == name);
        }

        public static T Find<T>(string name)
        {
            return Object(name).GetComponent<T>();
        }

        public static int Pref(string key)
        {
            return PlayerPrefs.GetInt(key);
        }
    }
}
