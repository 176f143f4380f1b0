using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays Unity's part. Builds the scenes, runs frames in real time and reads a player's
/// input from standard input, one command a line:
///   show | type &lt;object&gt; &lt;text&gt; | click &lt;Component&gt;.&lt;Method&gt; [args] | drag &lt;card&gt; &lt;drop&gt;
///   hold &lt;object&gt; &lt;seconds&gt; | key &lt;KeyCode&gt; | wait &lt;seconds&gt; | quit
/// An object is named by its path (or its end) as `show` prints it, or by its #number;
/// name@n is the n-th (from 0) object of that name.
/// Options: --server URL (game server; the chain is URL/eth), --data FILE (stored user data).
/// </summary>
static class Program
{
    static readonly Dictionary<GameObject, int> ids = new Dictionary<GameObject, int>();

    static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server")
            {
                Static.serverUrl = args[i + 1].TrimEnd('/');
                Static.ethNetworkURL = Static.serverUrl + "/eth";
            }
            else if (args[i] == "--data")
                PlayerPrefs.FilePath = args[i + 1];
        }
        Scenes.RegisterAll();
        Scenes.Boot();

        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        string command;
        while (!lines.IsCompleted)
        {
            Runner.RunUntil(() => lines.Count > 0 || lines.IsCompleted, 1f);
            if (!lines.TryTake(out command) || command.Trim() == "")
                continue;
            Console.WriteLine("> " + command);
            if (command.Trim() == "quit")
                break;
            try
            {
                Execute(command.Trim());
                Runner.Frame(); // one input a frame, as a player's
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        Environment.Exit(0);
        return 0;
    }

    static void Execute(string command)
    {
        var words = command.Split(' ');
        switch (words[0])
        {
            case "show":
                Show();
                break;
            case "type":
                var field = Find(words[1]).GetComponent<TMP_InputField>();
                field.text = string.Join(" ", words.Skip(2));
                if (Scenes.onChange.TryGetValue(field, out var changed))
                    changed();
                break;
            case "click":
                Click(words[1], words.Skip(2).ToArray());
                break;
            case "drag":
                var card = Find(words[1]);
                Runner.SendMessage(card, "OnMouseDown");
                // A card reaches the drop object only while it follows the mouse.
                if (card.GetComponent<Roshambo.Scripts.Gameplay.Card>()?.held != false)
                    Runner.SendMessage(Find(words[2]), "OnTriggerEnter2D", card.GetComponent<Collider2D>());
                Runner.SendMessage(card, "OnMouseUp");
                break;
            case "hold":
                var held = Find(words[1]);
                Runner.SendMessage(held, "OnMouseDown");
                Runner.RunFor(Seconds(words[2]));
                Runner.SendMessage(held, "OnMouseUp");
                break;
            case "key":
                Runner.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "wait":
                Runner.RunFor(Seconds(words[1]));
                break;
            default:
                Console.WriteLine("commands: show, type, click, drag, hold, key, wait, quit");
                break;
        }
    }

    static float Seconds(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>The screen: every active object's path with its components, texts, inputs and sprites.</summary>
    static void Show()
    {
        foreach (var go in Runner.SceneObjects.Where(g => g.transform.parent == null).SelectMany(Tree).Where(g => g.activeInHierarchy))
        {
            var parts = new List<string>();
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is TextMeshProUGUI tmp)
                    parts.Add("\"" + tmp.text?.Replace("\n", "\\n") + "\"");
                else if (c is Text text)
                    parts.Add("\"" + text.text?.Replace("\n", "\\n") + "\"");
                else if (c is TMP_InputField input)
                    parts.Add("[" + input.text + "]");
                else if (c is SpriteRenderer sprite && sprite.sprite != null)
                    parts.Add("sprite:" + sprite.sprite.name);
                else if (c is MonoBehaviour || c is Button)
                    parts.Add(c.GetType().Name);
            }
            Console.WriteLine("#" + Id(go) + " " + Path(go) + (parts.Count > 0 ? "  " + string.Join(" ", parts) : ""));
        }
    }

    static IEnumerable<GameObject> Tree(GameObject go)
    {
        return new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Tree(go.transform.GetChild(i).gameObject)));
    }

    static int Id(GameObject go)
    {
        if (!ids.TryGetValue(go, out var id))
            ids[go] = id = ids.Count + 1;
        return id;
    }

    static string Path(GameObject go)
    {
        var parent = go.transform.parent;
        return parent == null ? go.name : Path(parent.gameObject) + "/" + go.name;
    }

    /// <summary>An object by #number, or by path or path end; "name@2" is the third of that name.</summary>
    static GameObject Find(string name)
    {
        var at = name.Split('@');
        var found = Runner.SceneObjects
            .Where(g => name.StartsWith("#") ? ids.TryGetValue(g, out var id) && "#" + id == name
                : Path(g) == at[0] || Path(g).EndsWith("/" + at[0]))
            .OrderBy(g => g.activeInHierarchy ? 0 : 1).Skip(at.Length > 1 ? int.Parse(at[1]) : 0).FirstOrDefault();
        if (found == null)
            throw new ArgumentException("no object " + name);
        return found;
    }

    /// <summary>Calls what a button's OnClick would: a method of a component of that type.</summary>
    static void Click(string target, string[] args)
    {
        var dot = target.LastIndexOf('.');
        var typeName = target.Substring(0, dot);
        var methodName = target.Substring(dot + 1);
        // An active component first; else a hidden one, as the Modal that every scene's menu button opens.
        var component = Runner.SceneObjects.OrderBy(g => g.activeInHierarchy ? 0 : 1)
            .SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == typeName);
        // A static class of the game (ServerManager) when no component has that name.
        var type = component != null ? component.GetType() : typeof(Main).Assembly.GetTypes().First(t => t.Name == typeName);
        var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == methodName && (m.GetParameters().Length == args.Length
                || m.GetParameters().Length == args.Length + 1 && typeof(Delegate).IsAssignableFrom(m.GetParameters().Last().ParameterType)));
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : Report(parameters[i].ParameterType);
        if (method.Invoke(method.IsStatic ? null : component, values) is IEnumerator routine)
            (component ?? Static.routines).StartCoroutine(routine);
    }

    static object Convert(string arg, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, arg, true);
        if (type == typeof(GameObject))
            return Find(arg);
        if (typeof(Object).IsAssignableFrom(type))
            return Find(arg).GetComponents<Component>().First(type.IsInstanceOfType);
        return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A callback argument that prints what it is called with.</summary>
    static object Report(Type type)
    {
        if (type == typeof(Action))
            return (Action)(() => Console.WriteLine("callback"));
        return typeof(Program).GetMethod(nameof(Reporter), BindingFlags.Static | BindingFlags.NonPublic)
            .MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, null);
    }

    static Action<T> Reporter<T>()
    {
        return value => Console.WriteLine("callback: " + value);
    }
}
