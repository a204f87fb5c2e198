// The engine's part, short: loads the settings, creates the boot object with
// SystemStartupController and its prefab fields, then runs the engine loop at a fixed step and
// takes the user's input as typed commands on standard input:
//   frames N                     runs N frames
//   click PATH                   a Button's onClick (PATH as GameObject.Find takes it)
//   call PATH Type.Method [arg]  what an event wired in the engine's inspector does
//   touch X Y N                  a finger down at pixel X,Y (y from the bottom) from the next frame, held N frames, then lifted
//   drag PATH TARGET             the object at PATH picked up, moved over TARGET and dropped there
//   set PATH VALUE               a Slider dragged to VALUE, or VALUE typed into an InputField
//   tree                         prints the active hierarchy with its texts and values (the screen)
//   quit
// A PATH with spaces is written in double quotes.
// Arguments: [SETTINGS.json] [--no-backend]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    static int Main(string[] args)
    {
        // "--no-backend" leaves the game's backend stand-in unstarted (nothing answers there).
        bool backend = !args.Contains("--no-backend");
        var settingsPath = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "settings.json");
        var settings = JObject.Parse(File.ReadAllText(settingsPath));
        EngineHost.FrameStep = 1f / 60f;
        EngineHost.RealTime = true;
        if (settings["persistentDataPath"] != null)
            EngineHost.PersistentDataPath = Path.GetFullPath((string)settings["persistentDataPath"]);
        // The servers' own folder: every device (persistent data folder) reaches the same servers.
        PlayFab.Internal.PlayFabServer.DataPath = Path.GetFullPath((string)settings["serverDataPath"] ?? "ServerData");
        // "developmentBuild": the engine's Development Build option (Debug.isDebugBuild).
        Debug.isDebugBuild = (bool?)settings["developmentBuild"] ?? false;

        // The engine loads the game's scripts before the first scene.
        Assembly.Load("Game");
        // What the user answers "Allow" to when the system asks for a permission.
        foreach (var permission in settings["allowPermissions"] ?? new JArray())
            AndroidPermissionsManager.GrantedByHost.Add((string)permission);
        if (backend) GameBackend.GameBackendServer.Start((int)settings["backendPort"]);
        // A Bluetooth device near the phone: the game on it answers an invitation with its player's fighter ("invites": it invites the phone).
        var peer = settings["bluetoothPeer"];
        if (peer != null) Bluetooth.BluetoothRadio.AddDevice((string)peer["name"]).Play((int)peer["charaId"], (int)peer["life"], (int)peer["rarity"], (bool?)peer["invites"] ?? false);
        Boot(settings);

        // A terminal gets a running loop; piped input advances only on "frames N".
        bool live = !Console.IsInputRedirected;
        while (!EngineHost.QuitRequested)
        {
            if (live && !Console.KeyAvailable)
            {
                EngineHost.Frame();
                continue;
            }
            var line = Console.ReadLine();
            if (line == null) break;
            try { if (!Command(line.Trim())) break; }
            catch (Exception e) { Console.WriteLine("! " + Describe(e)); }
        }
        if (backend) GameBackend.GameBackendServer.Stop();
        return 0;
    }

    static void Boot(JObject settings)
    {
        var prefab = Resources.Load<GameObject>((string)settings["boot"]);
        if (prefab == null) { Console.WriteLine("! no boot object at " + settings["boot"]); return; }
        // "debugStartup": the boot object's DebugStartup, ticked in the engine's inspector for a development build.
        prefab.GetComponent<Jalrivia.GameSystem.Startup.SystemStartupController>().DebugStartup = Debug.isDebugBuild && ((bool?)settings["debugStartup"] ?? false);
        UnityEngine.Object.Instantiate(prefab).name = prefab.name;
    }

    static bool Command(string line)
    {
        // Words split at spaces; a part in double quotes keeps its spaces.
        var words = Regex.Matches(line, "(?:\"[^\"]*\"|[^\\s\"])+").Select(m => m.Value.Replace("\"", "")).ToArray();
        if (words.Length == 0) return true;
        switch (words[0])
        {
            case "frames":
                for (int i = int.Parse(words[1]); i > 0 && !EngineHost.QuitRequested; i--) EngineHost.Frame();
                break;
            case "click":
                var button = Find(words[1]).GetComponent<Button>();
                if (button.interactable && button.isActiveAndEnabled) button.onClick.Invoke();
                else Console.WriteLine("! not clickable: " + words[1]);
                break;
            case "call":
                Call(Find(words[1]), words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                break;
            case "touch":
                EngineHost.Touch(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), int.Parse(words[3]));
                break;
            case "drag":
                EngineHost.Drag(Find(words[1]), Find(words[2]));
                break;
            case "set":
                Set(Find(words[1]), string.Join(" ", words.Skip(2)));
                break;
            case "tree":
                foreach (var root in EngineHost.RootObjects.ToList()) Print(root.transform, 0);
                break;
            case "quit":
                // The application quits as on the device: OnApplicationQuit, then the end.
                Application.Quit();
                return false;
            default:
                Console.WriteLine("! unknown command: " + words[0]);
                break;
        }
        return true;
    }

    // A step of the path may name the n-th of same-named siblings: ".../Item(Clone)#2".
    static GameObject Find(string path)
    {
        var steps = path.Split('/');
        int first = Array.FindIndex(steps, step => step.Contains('#'));
        var found = first < 0 ? GameObject.Find(path) : first == 0 ? null : GameObject.Find(string.Join("/", steps.Take(first)));
        for (int i = first; found != null && i >= 0 && i < steps.Length; i++)
        {
            var step = steps[i].Split('#');
            var parent = found.transform;
            found = Enumerable.Range(0, parent.childCount).Select(c => parent.GetChild(c).gameObject)
                .Where(g => g.activeInHierarchy && g.name == step[0]).Skip(step.Length > 1 ? int.Parse(step[1]) - 1 : 0).FirstOrDefault();
        }
        return found ?? throw new Exception("no active object at " + path);
    }

    static void Call(GameObject target, string typeAndMethod, string arg)
    {
        int dot = typeAndMethod.LastIndexOf('.');
        string typeName = typeAndMethod.Substring(0, dot), methodName = typeAndMethod.Substring(dot + 1);
        // The type the user names may be the component's own or a base of it (Dropdown for a DeckSelectorDropdown).
        var component = target.GetComponents<Component>().First(c => Is(c.GetType(), typeName));
        // The method may be declared on a base class, privately (an engine message such as OnMouseUpAsButton).
        MethodInfo method = null;
        for (var type = component.GetType(); method == null && type != null; type = type.BaseType)
            method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
        if (method == null) throw new Exception("no method " + typeAndMethod + (arg == null ? "()" : "(arg)"));
        var parameters = arg == null ? null : new[] { JToken.FromObject(arg).ToObject(method.GetParameters()[0].ParameterType) };
        method.Invoke(component, parameters);
    }

    static bool Is(Type type, string name) => type != null && (type.Name == name || type.FullName == name || Is(type.BaseType, name));

    // The exception a call threw inside the game: its type, message and the game's frame where it was thrown.
    static string Describe(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        var frame = new System.Diagnostics.StackTrace(e, true).GetFrames().FirstOrDefault(f => f.GetMethod()?.DeclaringType?.Assembly.GetName().Name == "Game");
        var method = frame?.GetMethod();
        return e.GetType().Name + ": " + e.Message + (method == null ? "" : " at " + method.DeclaringType.FullName + "." + method.Name
            + (frame.GetFileName() == null ? "" : " (" + Path.GetFileName(frame.GetFileName()) + ":" + frame.GetFileLineNumber() + ")"));
    }

    // The user drags a slider, or taps a text field, types and leaves it.
    static void Set(GameObject target, string value)
    {
        var slider = target.GetComponent<Slider>();
        if (slider != null) { slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); return; }
        var field = target.GetComponent<InputField>();
        field.ActivateInputField();
        field.text = value;
        field.DeactivateInputField();
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf || (t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0) return;
        var text = t.GetComponent<Text>();
        var input = t.GetComponent<InputField>();
        var slider = t.GetComponent<Slider>();
        var image = t.GetComponent<Image>();
        var toggle = t.GetComponent<Toggle>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : "")
            + (input != null ? " [input \"" + input.text + "\"]" : "")
            + (slider != null ? " [" + slider.value.ToString(CultureInfo.InvariantCulture) + "]" : "")
            + (toggle != null ? (toggle.isOn ? " [on]" : " [off]") : "")
            + (image != null && image.type == Image.Type.Filled ? " [fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "]" : "")
            + (image != null && image.sprite != null ? " [sprite " + image.sprite.name + "]" : ""));
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
    }
}
