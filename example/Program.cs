/*
 * Builds the scene, then feeds each line of standard input to Run until input ends or a line trims
 * to "quit". Pointer commands call an object's handler methods directly, input commands only set
 * static Input state, and call invokes a script method by reflection. Each of these is followed by
 * Host.RunFrame, while wait, show and unknown words return before it.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// Plays Unity's part: builds the scene, then runs each command typed on standard input and a frame after it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The news lists: by default the stubs/news server on this machine.
            Scene.Build(args.Length > 0 ? args : new[] { "http://127.0.0.1:8000/news.json" });
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    // MethodInfo.Invoke wraps a thrown exception in TargetInvocationException, so
                    // the inner message is the one that says what went wrong; a failing command
                    // never ends the loop.
                    Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
                }
            }
            // Prefs are written to disk only here, after quit or end of input.
            PlayerPrefs.Save();
        }

        public static void Run(string line)
        {
            // Empty entries are dropped, so repeated spaces are harmless; a missing argument, as
            // in "click" alone, throws IndexOutOfRangeException, which Main prints.
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                return;
            switch (w[0])
            {
                case "call": Call(Host.Find(w[1]), w[2], w.Length > 3 ? w[3] : null); break;
                case "enter": Send<IPointerEnterHandler>(w[1], h => h.OnPointerEnter(new PointerEventData())); break;
                case "exit": Send<IPointerExitHandler>(w[1], h => h.OnPointerExit(new PointerEventData())); break;
                case "click": Send<IPointerClickHandler>(w[1], h => h.OnPointerClick(new PointerEventData())); break;
                case "down": Send<IPointerDownHandler>(w[1], h => h.OnPointerDown(new PointerEventData())); break;
                case "up": Send<IPointerUpHandler>(w[1], h => h.OnPointerUp(new PointerEventData())); break;
                case "mouse": Input.mouseButtons.Add(int.Parse(w[1])); break;
                // Enum.Parse is case-sensitive: "Escape" works, "escape" throws.
                case "key": Input.keys.Add(Enum.Parse<KeyCode>(w[1])); break;
                case "wheel": Input.mouseScrollDelta = new Vector2(0, Number(w[1])); break;
                case "pointer": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2])); break;
                // No trailing frame here: wait hands its seconds to Host.Run, and show only
                // prints.
                case "wait": Host.Run(Number(w[1])); return;
                case "show": Console.Write(Host.Show()); return;
                default: Console.WriteLine("Unknown command: " + w[0]); return;
            }
            Host.RunFrame();
        }

        // What a UI Button wired in the inspector does: a method of the object's scripts, with its one argument.
        static void Call(GameObject target, string method, string arg)
        {
            foreach (var script in target.GetComponents<MonoBehaviour>())
            {
                // Overloads are told apart by parameter count only, and the first script on the
                // object with a match wins.
                var m = script.GetType().GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
                if (m != null)
                {
                    // The text is converted with invariant culture, so "call MoviePlayer
                    // OnChangeSpeed 1.5" passes 1.5f on any locale; text that does not convert
                    // throws.
                    m.Invoke(script, arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
                    return;
                }
            }
            Console.WriteLine("No " + method + " on " + target.name);
        }

        // What the EventSystem sends to the pointer handlers of an object.
        static void Send<T>(string name, Action<T> send)
        {
            foreach (var handler in Host.Find(name).GetComponents<T>())
                send(handler);
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
