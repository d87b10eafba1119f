// The start: registers a builder per scene name, loads the first scene (TitleScreen unless named)
// and runs frames while it reads the input script from standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Splash.Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Run(args.Length > 0 ? args[0] : "TitleScreen", Console.In);
            return 0;
        }

        /// <summary>Loads the scene and plays the script on it; tests come in here too.</summary>
        public static void Run(string scene, TextReader script)
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(scene);
            InputScript.Play(script);
        }
    }
}
