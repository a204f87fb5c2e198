// The engine's part, short: loads the settings, creates the boot object with
// SystemStartupController and its prefab fields, then runs the engine loop at a fixed step and
// takes the user's input as typed commands on standard input:
//   frames N                     runs N frames
//   click PATH                   a Button's onClick (PATH as GameObject.Find takes it)
//   call PATH Type.Method [arg]  what an event wired in the engine's inspector does
//   set PATH VALUE               a Slider dragged to VALUE, or VALUE typed into an InputField
//   tree                         prints the active hierarchy with its texts (the screen)
//   quit
// Arguments: [SETTINGS.json] [--no-backend]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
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
        // A Bluetooth device near the phone: the game on it answers an invitation with its player's fighter.
        var peer = settings["bluetoothPeer"];
        if (peer != null) Bluetooth.BluetoothRadio.AddDevice((string)peer["name"]).Play((int)peer["charaId"], (int)peer["life"], (int)peer["rarity"]);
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
            catch (Exception e) { Console.WriteLine("! " + e.Message); }
        }
        if (backend) GameBackend.GameBackendServer.Stop();
        return 0;
    }

    static void Boot(JObject settings)
    {
        var prefab = Resources.Load<GameObject>((string)settings["boot"]);
        if (prefab == null) { Console.WriteLine("! no boot object at " + settings["boot"]); return; }
        // "debugStartup": the boot object's DebugStartup, ticked in the engine's inspector.
        prefab.GetComponent<Jalrivia.GameSystem.Startup.SystemStartupController>().DebugStartup = (bool?)settings["debugStartup"] ?? false;
        UnityEngine.Object.Instantiate(prefab).name = prefab.name;
    }

    static bool Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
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
            case "set":
                Set(Find(words[1]), string.Join(" ", words.Skip(2)));
                break;
            case "tree":
                foreach (var root in EngineHost.RootObjects.ToList()) Print(root.transform, 0);
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("! unknown command: " + words[0]);
                break;
        }
        return true;
    }

    static GameObject Find(string path)
    {
        return GameObject.Find(path) ?? throw new Exception("no active object at " + path);
    }

    static void Call(GameObject target, string typeAndMethod, string arg)
    {
        int dot = typeAndMethod.LastIndexOf('.');
        string typeName = typeAndMethod.Substring(0, dot), methodName = typeAndMethod.Substring(dot + 1);
        var component = target.GetComponents<Component>().First(c => c.GetType().Name == typeName || c.GetType().FullName == typeName);
        var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == methodName && m.GetParameters().Length == (arg == null ? 0 : 1));
        var parameters = arg == null ? null : new[] { JToken.FromObject(arg).ToObject(method.GetParameters()[0].ParameterType) };
        method.Invoke(component, parameters);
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
        var slider = t.GetComponent<Slider>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text + "\"" : "")
            + (slider != null ? " [" + slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]" : ""));
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), depth + 1);
    }
}
