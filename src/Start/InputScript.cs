// Reads the input script, one step a line: `wait N`, `NAME [N]`, `NAME+NAME [N]`, `type TEXT`,
// `plug P2` / `unplug P2`, `mouse X Y` (screen pixels, kept until the next such step), `# comment`;
// in TEXT, \b is a backspace. A held control is released after its N frames (default 1), and one more
// frame runs so the release is seen before the next step.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Splash.Start
{
    public static class InputScript
    {
        public static void Play(TextReader script)
        {
            string line;
            while (!StandIn.QuitRequested && (line = script.ReadLine()) != null)
            {
                Step(line.Trim());
            }
        }

        static void Step(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) { return; }
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    StandIn.Frames(int.Parse(rest));
                    return;
                case "type":
                    foreach (char c in rest.Replace("\\b", "\b"))
                    {
                        StandIn.Type(c.ToString());
                        StandIn.Frame();
                    }
                    return;
                case "plug":
                case "unplug":
                    StandIn.SetPad(int.Parse(rest.TrimStart('P', 'p')), words[0] == "plug");
                    StandIn.Frame();
                    return;
                case "mouse":
                    string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    StandIn.SetMouse(int.Parse(xy[0]), int.Parse(xy[1]));
                    StandIn.Frame();
                    return;
            }
            List<string> controls = Controls(words[0]);
            foreach (string control in controls) { StandIn.Hold(control); }
            StandIn.Frames(rest.Length > 0 ? int.Parse(rest) : 1);
            foreach (string control in controls) { StandIn.Release(control); }
            StandIn.Frame();
        }

        /// <summary>Splits "A+B" into its controls; a '+' that ends a name (an axis' direction) stays with it.</summary>
        static List<string> Controls(string chord)
        {
            List<string> controls = new List<string>();
            foreach (string part in chord.Split('+'))
            {
                if (part.Length == 0 && controls.Count > 0) { controls[controls.Count - 1] += "+"; }
                else if (part.Length > 0) { controls.Add(part); }
            }
            return controls;
        }
    }
}
