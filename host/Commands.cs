using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's commands, one a line: click PATH, type PATH TEXT, key KEY, mouse X Y [BUTTON],
    /// cell X Y [BUTTON], wheel DELTA, drag X1 Y1 X2 Y2, hover [PATH], wait SECONDS, show, scene N,
    /// quit. Each answers "ok" or "error ...", after what it prints. PATH is an object's path in the
    /// scene, as show prints it.
    /// </summary>
    public partial class Commands
    {
        private readonly Settings settings;
        private readonly TextWriter output;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private double nextFrame;

        public Commands(Settings settings, TextWriter output)
        {
            this.settings = settings;
            this.output = output;
        }

        /// <summary>Runs one frame, then waits for the next frame's time.</summary>
        public void Frame()
        {
            float dt = 1f / settings.Fps;
            Engine.Step(dt);
            nextFrame = Math.Max(nextFrame + dt, clock.Elapsed.TotalSeconds - dt);
            double sleep = nextFrame - clock.Elapsed.TotalSeconds;
            if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }

        private void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs a command line; false once the player quits.</summary>
        public bool Run(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                string error = Execute(words[0], words.Skip(1).ToArray(), rest);
                output.WriteLine(error == null ? "ok" : "error " + error);
            }
            catch (Exception e)
            {
                output.WriteLine("error " + e.Message);
            }
            return words[0] != "quit";
        }

        private string Execute(string command, string[] args, string rest)
        {
            switch (command)
            {
                case "quit":
                    return null;
                case "show":
                    foreach (string l in View.Describe()) output.WriteLine(l);
                    return null;
                case "wait":
                    double until = clock.Elapsed.TotalSeconds + double.Parse(args[0], CultureInfo.InvariantCulture);
                    while (clock.Elapsed.TotalSeconds < until) Frame();
                    return null;
                case "click":
                {
                    GameObject target = View.Find(rest);
                    if (target == null) return "no object " + rest;
                    if (!Pointer.Click(target)) return "not clickable " + rest;
                    Frame();
                    return null;
                }
                case "type":
                {
                    for (int i = args.Length - 1; i >= 1; i--)
                    {
                        GameObject target = View.Find(string.Join(" ", args.Take(i)));
                        if (target == null) continue;
                        if (!Pointer.Type(target, string.Join(" ", args.Skip(i)))) return "not an input field";
                        Frame();
                        return null;
                    }
                    return "no object " + rest;
                }
                case "hover":
                {
                    GameObject target = rest.Length == 0 ? null : View.Find(rest);
                    if (target == null && rest.Length > 0) return "no object " + rest;
                    Pointer.Hover(target);
                    Frame();
                    return null;
                }
                case "key":
                    InputState.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true));
                    Frame();
                    return null;
                case "mouse":
                    return Mouse(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture), args.Length > 2 ? int.Parse(args[2]) : -1);
                case "cell":
                    return Cell(int.Parse(args[0]), int.Parse(args[1]), args.Length > 2 ? int.Parse(args[2]) : 0);
                case "wheel":
                    InputState.Axes["Mouse ScrollWheel"] = float.Parse(args[0], CultureInfo.InvariantCulture);
                    Frame();
                    return null;
                case "drag":
                    float[] p = args.Take(4).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
                    Mouse(p[0], p[1], -1);
                    InputState.PressButton(0);
                    Frame();
                    InputState.MousePosition = new Vector3(p[2], p[3], 0);
                    Frame();
                    InputState.ReleaseButton(0);
                    Frame();
                    return null;
                case "scene":
                    UnityEngine.SceneManagement.SceneManager.LoadScene(int.Parse(args[0]));
                    Frame();
                    return null;
            }
            return "unknown command " + command;
        }

        /// <summary>Moves the pointer, and with a button presses it one frame and lets go the next.</summary>
        private string Mouse(float x, float y, int button)
        {
            Pointer.Hover(null);
            InputState.MousePosition = new Vector3(x, y, 0);
            Frame();
            if (button >= 0)
            {
                InputState.PressButton(button);
                Frame();
                InputState.ReleaseButton(button);
                Frame();
            }
            return null;
        }

        /// <summary>Points at battle cell (x, y) through the main camera and clicks it with the button (-1: points only).</summary>
        private string Cell(int x, int y, int button)
        {
            Camera camera = Camera.main;
            if (camera == null) return "no camera";
            GameObject cell = Engine.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.layer == 8 && g.GetComponent<BoxCollider>() != null
                && Mathf.RoundToInt(g.transform.position.x) == x && Mathf.RoundToInt(g.transform.position.z) == y);
            if (cell == null) return "no cell " + x + " " + y;
            Vector3 screen = camera.WorldToScreenPoint(cell.transform.position);
            return Mouse(screen.x, screen.y, button);
        }
    }
}
