// The example host: registers the scenes, starts the login scene and runs the frame loop, driven by typed lines.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameExample
{
    public static class Program
    {
        const string Help = "commands: type <field> <text> | enter <field> | click <name> | press <key> | hold <key> | release <key> | mouse <dx> <dy> | wait <seconds> | screen | quit";

        public static void Main(string[] args)
        {
            Host.LogHandler = (type, message) => { if (type != LogType.Log) Console.WriteLine(type + ": " + string.Join(" ", message.Split('\n').Take(2))); };
            Scenes.Start();
            Host.RunFor(1f);
            Console.WriteLine(Help);
            Console.Write(ScreenPrinter.Describe());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                try { Run(words); }
                catch (Exception e) { Console.WriteLine(e.Message); continue; }
                Console.Write(ScreenPrinter.Describe());
            }
        }

        static void Run(string[] w)
        {
            string arg = w.Length > 1 ? w[1] : "";
            switch (w[0])
            {
                case "type":
                    var field = Find(arg).GetComponent<TMP_InputField>();
                    if (!field.isFocused && !UIHost.Click(field.gameObject)) Console.WriteLine(arg + " can't be clicked");
                    UIHost.TypeText(field, w.Length > 2 ? w[2] : "");
                    break;
                case "enter": UIHost.PressEnter(Find(arg).GetComponent<TMP_InputField>()); break;
                case "click": if (!UIHost.Click(Find(arg))) Console.WriteLine(arg + " can't be clicked"); break;
                case "press": Input.PressKey(Key(arg)); Host.Step(); Input.ReleaseKey(Key(arg)); break;
                case "hold": Input.PressKey(Key(arg)); break;
                case "release": Input.ReleaseKey(Key(arg)); break;
                case "mouse":
                    var d = (arg + " " + (w.Length > 2 ? w[2] : "0")).Split(' ');
                    Input.SetAxis("Mouse X", float.Parse(d[0])); Input.SetAxis("Mouse Y", float.Parse(d[1]));
                    Host.Step();
                    Input.SetAxis("Mouse X", 0); Input.SetAxis("Mouse Y", 0);
                    break;
                case "wait": Host.RunFor(float.Parse(arg)); return;
                case "screen": return;
                default: Console.WriteLine(Help); return;
            }
            Host.RunFor(0.25f);
        }

        static KeyCode Key(string name) => name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : Enum.Parse<KeyCode>(name, true);

        static GameObject Find(string name) =>
            Host.AllGameObjects.FirstOrDefault(g => g.activeInHierarchy && g.name == name) ?? throw new ArgumentException("nothing named " + name + " on screen");
    }
}
