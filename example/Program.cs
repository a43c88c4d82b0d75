// The start: the engine's part of starting the game. It points PlayerPrefs at a file, registers the first scenes,
// loads build scene 0 and runs one frame of 1/60 s per line of standard input (the line names the keys held in
// that frame, e.g. "Return" or "RightArrow"; a blank line holds none). It prints the Debug log, each scene load,
// and the texts the screen shows and the selected UI object as they change. It ends at the end of its input or
// when the game quits.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        string prefsPath = Environment.GetEnvironmentVariable("UNITY_PREFS_PATH");
        if (string.IsNullOrEmpty(prefsPath))
            prefsPath = Path.Combine(Directory.GetCurrentDirectory(), "prefs.txt");

        Host.Reset(prefsPath);
        Host.EchoLog = true;
        Host.ExecutionOrder.Clear();
        Host.ExecutionOrder.Add(typeof(Xbox360ControllerManagerScript));
        Host.ExecutionOrder.Add(typeof(GameManagerScript));
        Host.ExecutionOrder.Add(typeof(GameplayManagerScript));
        Scenes.RegisterAll();
        Application.LoadLevel(0);

        string scene = null;
        GameObject selected = null;
        Dictionary<Text, string> shown = new Dictionary<Text, string>();
        Dictionary<Animator, int> shownTriggers = new Dictionary<Animator, int>();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            List<KeyCode> keys = new List<KeyCode>();
            foreach (string name in line.Split(new char[] { ' ', '\t', '+' }, StringSplitOptions.RemoveEmptyEntries))
            {
                KeyCode key;
                if (Enum.TryParse(name, true, out key)) keys.Add(key);
                else Console.WriteLine("[host] unknown key '" + name + "'");
            }
            Host.Press(keys.ToArray());
            Host.Frame(1f / 60f);

            if (Application.loadedLevelName != scene)
            {
                scene = Application.loadedLevelName;
                shown.Clear();
                Console.WriteLine("[host] " + Time.time.ToString("F2") + " s: scene " + Application.loadedLevel + " '" + scene + "' loaded");
            }
            GameObject nowSelected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            if (nowSelected != selected && nowSelected != null)
                Console.WriteLine("[screen] selected: " + nowSelected.name);
            selected = nowSelected;
            // The screen's animations: each trigger an animator is given.
            foreach (Animator animator in UnityEngine.Object.FindObjectsOfType<Animator>())
            {
                int count;
                shownTriggers.TryGetValue(animator, out count);
                for (int i = count; i < animator.Triggers.Count; i++)
                    Console.WriteLine("[screen] " + animator.name + ": " + animator.Triggers[i]);
                shownTriggers[animator] = animator.Triggers.Count;
            }
            // The screen: every visible text, printed when it changes.
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                string old;
                if (text.text.Length > 0 && (!shown.TryGetValue(text, out old) || old != text.text))
                    Console.WriteLine("[screen] " + text.name + ": " + text.text);
                shown[text] = text.text;
            }
        }
    }
}
