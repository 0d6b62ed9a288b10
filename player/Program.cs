// The start: the shortest program that does the Unity player's part. It registers the scenes, loads
// LoadingScene (or the scene its first argument names) and runs frames; it reads one command a line on standard input (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        var player = new Player(Console.Out);
        player.Start(args.FirstOrDefault());
        string line;
        // The game ends the run as the phone closes the app: at Application.Quit.
        while (!StubEngine.QuitRequested && (line = Console.In.ReadLine()) != null)
            player.Execute(line);
        return 0;
    }
}

public class Player
{
    readonly TextWriter output;

    public Player(TextWriter output)
    {
        this.output = output;
    }

    public void Start(string scene = null)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene ?? VGSceneManager.LOADING_SCENE);
    }

    public void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        try
        {
            switch (words[0])
            {
                case "wait": StubEngine.Run(Number(words[1])); break;
                case "touch": Touch(Number(words[1]), Number(words[2])); break;
                case "drag": Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4])); break;
                case "key": Key(words[1]); break;
                case "focus": StubEngine.SendApplicationFocus(Number(words[1]) != 0); break;
                case "call": StubEngine.RunOnMain(() => Call(words[1], words.Skip(2).ToArray())); break;
                case "push": StubEngine.RunOnMain(() => Push(words.Skip(1))); break;
                case "show": Show(); break;
                case "prefs": Prefs(); break;
                default: Console.Error.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException
                                   || e is InvalidCastException || e is OverflowException)
        {
            Console.Error.WriteLine("bad command: " + line);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    void Touch(float x, float y)
    {
        Input.StubPointer(new Vector2(x, y), true);
        StubEngine.RunFrame();
        Input.StubPointer(new Vector2(x, y), false);
        StubEngine.RunFrame();
    }

    // A finger pressed at the first point, moved to the second over a few frames, then lifted.
    void Drag(float x1, float y1, float x2, float y2)
    {
        const int steps = 10;
        for (int i = 0; i <= steps; i++)
        {
            float t = (float)i / steps;
            Input.StubPointer(new Vector2(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t), true);
            StubEngine.RunFrame();
        }
        Input.StubPointer(new Vector2(x2, y2), false);
        StubEngine.RunFrame();
    }

    void Key(string name)
    {
        if (!Enum.TryParse(name, true, out KeyCode key))
        {
            Console.Error.WriteLine("unknown key: " + name);
            return;
        }
        Input.StubKey(key);
        StubEngine.RunFrame();
    }

    // What a tapped button does: a public handler (at most one argument; what it returns is dropped) of a game component on an object of the
    // loaded scene; Type[n].Method taps the n-th active one (1 = the first), e.g. the fifth level button of a page.
    void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot);
        int nth = 1;
        int bracket = typeName.IndexOf('[');
        if (bracket > 0 && typeName.EndsWith("]"))
        {
            nth = int.Parse(typeName.Substring(bracket + 1, typeName.Length - bracket - 2), CultureInfo.InvariantCulture);
            typeName = typeName.Substring(0, bracket);
        }
        Type type = typeof(GameManager).Assembly.GetType(typeName);
        MethodInfo method = type == null ? null : type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == target.Substring(dot + 1) && IsGameComponent(m.DeclaringType)
                                 && m.GetParameters().Length <= 1 && m.GetParameters().Count(p => !p.IsOptional) <= args.Length
                                 && m.GetParameters().Length >= args.Length);
        if (method == null)
        {
            Console.Error.WriteLine("unknown handler: " + target);
            return;
        }
        // Not the managers the boot scene keeps across scenes: no button of the loaded scene points at them.
        Func<Component, bool> inScene = c => c.gameObject.scene == SceneManager.GetActiveScene();
        Component[] found = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().Where(inScene).ToArray();
        // A button may also point at a closed popup's handler (e.g. the pause menu's quit opens its popup).
        if (found.Length == 0)
            found = StubEngine.RootObjects().SelectMany(root => root.GetComponentsInChildren(type, true)).Where(inScene).ToArray();
        object instance = nth >= 1 && nth <= found.Length ? found[nth - 1] : null;
        if (instance == null)
        {
            Console.Error.WriteLine("no active " + type.Name + (nth > 1 ? " #" + nth : ""));
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            values[i] = i < args.Length ? Convert(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        try
        {
            method.Invoke(instance, values);
        }
        catch (TargetInvocationException e)
        {
            // As in Unity, an exception in a button's handler is logged and the game goes on.
            Debug.LogException(e.InnerException);
        }
    }

    // A component of the game's own, not a stand-in's (Spine's skeleton is the one stand-in MonoBehaviour).
    static bool IsGameComponent(Type type)
    {
        return type.IsSubclassOf(typeof(MonoBehaviour)) && type.Namespace != typeof(Spine.Unity.SkeletonAnimation).Namespace;
    }

    static object Convert(string word, Type type)
    {
        if (type.IsEnum)
            return Enum.Parse(type, word, true);
        // An object the button hands over: the component of that type on the active object of that name.
        if (typeof(Component).IsAssignableFrom(type))
        {
            GameObject named = GameObject.Find(word);
            return named != null ? named.GetComponent(type) : null;
        }
        return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    void Push(IEnumerable<string> pairs)
    {
        var data = new Dictionary<string, string>();
        foreach (string pair in pairs)
        {
            int eq = pair.IndexOf('=');
            if (eq > 0)
                data[pair.Substring(0, eq)] = pair.Substring(eq + 1);
        }
        Firebase.Messaging.FirebaseMessaging.StubDeliver(data);
    }

    void Show()
    {
        foreach (GameObject root in StubEngine.RootObjects())
            Show(root.transform, "");
    }

    void Show(Transform t, string parent)
    {
        if (!t.gameObject.activeSelf)
            return;
        string path = parent + t.name;
        string text = null;
        var label = t.GetComponent<UnityEngine.UI.Text>();
        if (label != null && label.enabled)
            text = label.text;
        var mesh = t.GetComponent<TextMesh>();
        if (mesh != null)
            text = mesh.text;
        var button = t.GetComponent<UnityEngine.UI.Selectable>();
        string off = button != null && !button.interactable ? " (disabled)" : "";
        output.WriteLine((text == null ? path : path + " \"" + text + "\"") + off);
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i), path + "/");
    }

    void Prefs()
    {
        foreach (KeyValuePair<string, object> pair in PlayerPrefs.StubAll())
            output.WriteLine(pair.Key + "=" + System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
    }
}
