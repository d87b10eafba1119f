// Runs the program as a player does: its start, a scene name and an input script, in a data folder of the test's own.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Splash.Tests
{
    public static class Game
    {
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "splash-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Starts the program on SCENE with the script on its standard input and returns what it printed.</summary>
        public static string Run(string scene, string script, string dataDir = null)
        {
            string program = typeof(Splash.Start.Program).Assembly.Location;
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(program);
            start.ArgumentList.Add(scene);
            start.Environment["SPLASH_DATA_DIR"] = dataDir ?? NewDataDir();
            using Process process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(script);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output + error.Result;
        }

        /// <summary>
        /// Plays the script in this process, so the game's objects can be read afterwards; the
        /// engine is reset first and the data folder, unless given, is one of this process' own.
        /// </summary>
        public static string RunHere(string scene, string script, string dataDir = null)
        {
            Environment.SetEnvironmentVariable("SPLASH_DATA_DIR", dataDir ?? dataHere);
            UnityEngine.StandIn.Reset();
            StringWriter output = new StringWriter();
            UnityEngine.StandIn.Output = output;
            Splash.Start.Program.Run(scene, new StringReader(script));
            return output.ToString();
        }

        /// <summary>Plays more input after RunHere and returns all that was printed since RunHere began.</summary>
        public static string PlayHere(string script)
        {
            Splash.Start.InputScript.Play(new StringReader(script));
            return UnityEngine.StandIn.Output.ToString();
        }

        static readonly string dataHere = NewDataDir();

        /// <summary>The printed lines that start with PREFIX.</summary>
        public static string[] Lines(string output, string prefix)
        {
            return output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(prefix)).ToArray();
        }

        /// <summary>The scenes loaded, in order.</summary>
        public static string[] Scenes(string output)
        {
            return Lines(output, "[scene] ").Select(l => l.Substring(8)).ToArray();
        }
    }
}
