/*
 * Plays the game headlessly from a line script. Main loads the Load scene, then alternates engine
 * frames with polling a pending stdin read, and hands each finished line to Run, which dispatches
 * on the first word. Object paths resolve through Find, which walks active objects from the scene
 * roots one name at a time. For type and menu, FindSplit picks where the path ends, since names
 * may hold spaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and plays it from standard input, one command a line, running frames in real time between
/// them: tap PATH, wait SECONDS, show [PATH], type PATH TEXT, press CONTROL, menu PATH ITEM, quit. A PATH is names split by
/// "/", each a descendant of the one before.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScenes.Register();
        SceneManager.LoadScene("Load");
        Task<string> line = Console.In.ReadLineAsync();
        while (true)
        {
            // One frame's worth of game time runs on every pass, whether or not a line has
            // arrived, so the game keeps going while input is pending.
            EngineLoop.Run(EngineLoop.targetFrameTime);
            if (!line.IsCompleted)
            {
                continue;
            }
            string command = line.Result;
            // A null line means standard input has ended.
            if (command == null || command.Trim() == "quit")
            {
                break;
            }
            Run(command.Trim());
            // The next read starts only after the command has run, so a wait finishes before the
            // following line is taken.
            line = Console.In.ReadLineAsync();
        }
        EngineLoop.Quit();
    }

    static void Run(string command)
    {
        // Only the first space splits: "type Panel/Name Input hi" gives "type" and "Panel/Name
        // Input hi".
        string[] words = command.Split(new[] { ' ' }, 2);
        string rest = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "":
                return;
            case "wait":
                // Invariant culture, so "0.5" means half a second whatever the machine's locale.
                EngineLoop.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                return;
            case "show":
                foreach (GameObject root in Roots(rest))
                {
                    foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
                    {
                        Console.WriteLine(PathOf(label.transform) + ": " + label.text);
                    }
                }
                return;
            case "tap":
                GameObject tapped = Find(rest);
                if (tapped != null)
                {
                    Tap(tapped);
                }
                return;
            case "type":
                int split = FindSplit(rest);
                // A split at 0 or -1 leaves no path, so nothing is typed; the text after the split
                // space becomes the value.
                UIInput input = split > 0 ? Find(rest.Substring(0, split))?.GetComponent<UIInput>() : null;
                if (input != null)
                {
                    input.value = rest.Substring(split + 1);
                }
                return;
            case "press":
                if (!InControl.InputManager.Press(rest))
                {
                    Console.WriteLine("unknown control: " + rest);
                }
                return;
            case "menu":
                int item = FindSplit(rest);
                GameObject target = item > 0 ? Find(rest.Substring(0, item)) : null;
                if (target != null)
                {
                    Menu(target, rest.Substring(item + 1));
                }
                return;
        }
        Console.WriteLine("unknown command: " + command);
    }

    /// <summary> A click lands on the button at the path, or on the first button inside it. </summary>
    static void Tap(GameObject target)
    {
        UIButton button = target.GetComponent<UIButton>() ?? target.GetComponentInChildren<UIButton>();
        (button != null ? button.gameObject : target).SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    static void Menu(GameObject target, string item)
    {
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            // DeclaredOnly lists just one type's own methods, so walking up BaseType also finds
            // private ContextMenu methods of base classes.
            for (Type t = script.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ContextMenu menu = method.GetCustomAttribute<ContextMenu>();
                    if (menu != null && menu.menuItem == item)
                    {
                        method.Invoke(script, null);
                        return;
                    }
                }
            }
        }
        Console.WriteLine("no menu item " + item);
    }

    /// <summary> The longest prefix of "PATH REST" that names an object ends the path. </summary>
    static int FindSplit(string text)
    {
        // Tried from the rightmost space leftward, so the longest prefix that resolves wins; for
        // "Panel/Name Input hi", "Panel/Name Input" is tried first. Probes pass report false so
        // that failed tries print nothing.
        for (int i = text.Length - 1; i > 0; i--)
        {
            if (text[i] == ' ' && Find(text.Substring(0, i), false) != null)
            {
                return i;
            }
        }
        // When no prefix resolves, the first space is used, or -1 when there is none, which
        // callers reject.
        return text.IndexOf(' ');
    }

    static IEnumerable<GameObject> Roots(string path)
    {
        if (path != "")
        {
            GameObject found = Find(path);
            return found != null ? new[] { found } : new GameObject[0];
        }
        return EngineLoop.RootObjects().Where(go => go.activeInHierarchy);
    }

    static GameObject Find(string path, bool report = true)
    {
        IEnumerable<GameObject> scope = EngineLoop.RootObjects();
        GameObject found = null;
        foreach (string name in path.Split('/'))
        {
            // GetComponentsInChildren includes each scope object and its active descendants, so a
            // name may sit at any depth below the previous match; the first in depth-first order
            // wins.
            found = scope.SelectMany(go => go.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(go => go.name == name && go.activeInHierarchy);
            if (found == null)
            {
                if (report)
                {
                    Console.WriteLine("nothing at " + path);
                }
                return null;
            }
            // The next name is searched only under the children of this match.
            scope = Enumerable.Range(0, found.transform.childCount).Select(i => found.transform.GetChild(i).gameObject);
        }
        return found;
    }

    static string PathOf(Transform t)
    {
        // Builds the slash path from the scene root, the same form Find takes.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}
