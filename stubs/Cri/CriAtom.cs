// Stand-in for the CRI ADX2 sound middleware: a device that plays nothing and keeps its state (cue sheets, playbacks, categories).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class CriAtomEx
{
	public enum ResumeMode { AllPlayback, PausedPlayback, PreviousPauseState }

	public struct CueInfo
	{
		public int id;
		public string name;
	}
}

// The cue data of a cue sheet; the device has no cue list, so every named cue is taken to exist.
public partial class CriAtomExAcb
{
	public readonly string cueSheetName, acbFile, awbFile;

	public CriAtomExAcb(string cueSheetName, string acbFile, string awbFile)
	{
		this.cueSheetName = cueSheetName; this.acbFile = acbFile; this.awbFile = awbFile;
	}

	public bool GetCueInfo(string cueName, out CriAtomEx.CueInfo info)
	{
		info = new CriAtomEx.CueInfo { id = -1, name = cueName };
		return !string.IsNullOrEmpty(cueName);
	}
}

[Serializable]
public partial class CriAtomCueSheet
{
	public string name = "";
	public string acbFile = "";
	public string awbFile = "";
	[NonSerialized]
	public CriAtomExAcb acb;
}

// Category volumes and mutes.
public static partial class CriAtomExCategory
{
	internal static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
	internal static readonly HashSet<string> muted = new HashSet<string>();

	public static void Mute(string name, bool mute)
	{
		if (mute) muted.Add(name); else muted.Remove(name);
		Debug.Log("[Sound] mute " + name + " " + (mute ? "on" : "off"));
	}

	public static bool IsMuted(string name) { return muted.Contains(name); }

	public static void SetVolume(string name, float volume)
	{
		volumes[name] = volume;
		Debug.Log("[Sound] volume " + name + " " + volume.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public static float GetVolume(string name)
	{
		float v;
		return volumes.TryGetValue(name, out v) ? v : 1f;
	}
}

// The library object of the scene: adds the cue sheets it lists when it awakes; the static calls keep the added cue sheets.
public partial class CriAtom : MonoBehaviour
{
	public CriAtomCueSheet[] cueSheets = new CriAtomCueSheet[0];
	static readonly Dictionary<string, CriAtomCueSheet> added = new Dictionary<string, CriAtomCueSheet>();

	void Awake()
	{
		foreach (var sheet in cueSheets) AddCueSheet(sheet.name, sheet.acbFile, sheet.awbFile);
	}

	public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, object binder = null)
	{
		var sheet = new CriAtomCueSheet { name = name, acbFile = acbFile, awbFile = awbFile, acb = new CriAtomExAcb(name, acbFile, awbFile) };
		RemoveCueSheet(name);
		added[name] = sheet;
		return sheet;
	}

	// The cue sheet's playbacks end with it.
	public static void RemoveCueSheet(string name)
	{
		if (name == null || !added.Remove(name)) return;
		CriAtomExPlayback.RemoveAll(p => p.cueSheet == name);
	}

	public static CriAtomCueSheet GetCueSheet(string name)
	{
		CriAtomCueSheet sheet;
		return name != null && added.TryGetValue(name, out sheet) ? sheet : null;
	}

	public static CriAtomExAcb GetAcb(string cueSheetName)
	{
		var sheet = GetCueSheet(cueSheetName);
		return sheet != null ? sheet.acb : null;
	}

	public static void SetCategoryVolume(string name, float volume) { CriAtomExCategory.SetVolume(name, volume); }

	public static float GetCategoryVolume(string name) { return CriAtomExCategory.GetVolume(name); }
}

// A handle to one playback; the default handle (id 0) is no playback.
public partial struct CriAtomExPlayback
{
	public enum Status { Prep, Playing, Removed }

	internal class State
	{
		public string cueSheet, cueName;
		public int cueId;
		public float pitch;
		public bool paused;
	}

	static uint lastId;
	static readonly Dictionary<uint, State> playing = new Dictionary<uint, State>();
	public readonly uint id;

	// Nothing sounds on once the host resets the engine (its objects are gone).
	static CriAtomExPlayback() { EngineHost.Resetting += () => playing.Clear(); }

	CriAtomExPlayback(uint id) { this.id = id; }

	internal static CriAtomExPlayback Start(State state)
	{
		playing[++lastId] = state;
		// What would sound, for whoever watches the log.
		Debug.Log("[Sound] " + state.cueSheet + "/" + (string.IsNullOrEmpty(state.cueName) ? state.cueId.ToString() : state.cueName));
		return new CriAtomExPlayback(lastId);
	}

	internal static void RemoveAll(Func<State, bool> match)
	{
		foreach (var kv in new List<KeyValuePair<uint, State>>(playing))
			if (match(kv.Value)) playing.Remove(kv.Key);
	}

	internal State state { get { State s; return playing.TryGetValue(id, out s) ? s : null; } }

	public string cueSheet { get { return state != null ? state.cueSheet : null; } }

	public string cueName { get { return state != null ? state.cueName : null; } }

	// The playbacks still playing, oldest first: what the device is sounding now (for the host).
	public static List<CriAtomExPlayback> Playing
	{
		get { var ids = new List<uint>(playing.Keys); ids.Sort(); return ids.ConvertAll(i => new CriAtomExPlayback(i)); }
	}

	// Plays until stopped (the device knows no cue lengths).
	public Status GetStatus() { return state != null ? Status.Playing : Status.Removed; }

	public void Stop() { playing.Remove(id); }

	public void Pause() { if (state != null) state.paused = true; }

	public void Resume(CriAtomEx.ResumeMode mode) { if (state != null) state.paused = false; }
}

// Starts playbacks of the cue set on it; a cue sheet that is not added plays nothing.
public partial class CriAtomExPlayer
{
	readonly List<CriAtomExPlayback> playbacks = new List<CriAtomExPlayback>();
	string cueSheet, cueName;
	int cueId = -1;
	float pitch;
	public int groupNumber { get; private set; } = -1;

	public void SetCue(CriAtomExAcb acb, string name) { cueSheet = acb != null ? acb.cueSheetName : null; cueName = name; cueId = -1; }

	public void SetCue(CriAtomExAcb acb, int id) { cueSheet = acb != null ? acb.cueSheetName : null; cueName = null; cueId = id; }

	public void SetPitch(float cents) { pitch = cents; }

	public void SetGroupNumber(int group) { groupNumber = group; }

	public CriAtomExPlayback Start()
	{
		if (CriAtom.GetCueSheet(cueSheet) == null) return default(CriAtomExPlayback);
		var playback = CriAtomExPlayback.Start(new CriAtomExPlayback.State { cueSheet = cueSheet, cueName = cueName, cueId = cueId, pitch = pitch });
		playbacks.Add(playback);
		return playback;
	}

	public void Stop()
	{
		foreach (var p in playbacks) p.Stop();
		playbacks.Clear();
	}

	// Applies the current parameters (pitch) to the playbacks already started.
	public void UpdateAll()
	{
		foreach (var p in playbacks) if (p.state != null) p.state.pitch = pitch;
	}

	// True while a playback it started still plays.
	public bool IsPlaying()
	{
		return playbacks.Exists(p => p.GetStatus() == CriAtomExPlayback.Status.Playing);
	}
}

// A sound source of the scene: plays cues of its cue sheet through its player.
public partial class CriAtomSource : MonoBehaviour
{
	public enum Status { Stop, Prep, Playing, PlayEnd, Error }

	public string cueSheet = "";
	public string cueName = "";
	public CriAtomExPlayer player { get; } = new CriAtomExPlayer();
	private readonly Dictionary<string, float> aisacs = new Dictionary<string, float>();

	public Status status { get { return player.IsPlaying() ? Status.Playing : Status.Stop; } }

	public CriAtomExPlayback Play() { return Play(cueName); }

	public CriAtomExPlayback Play(string cueName)
	{
		player.SetCue(CriAtom.GetAcb(cueSheet), cueName);
		return player.Start();
	}

	public CriAtomExPlayback Play(int cueId)
	{
		player.SetCue(CriAtom.GetAcb(cueSheet), cueId);
		return player.Start();
	}

	public void Stop() { player.Stop(); }

	public void SetAisac(string controlName, float value) { aisacs[controlName] = value; }

	void OnDestroy() { player.Stop(); }
}

// The listener sounds are heard from (only one is active).
public partial class CriAtomListener : MonoBehaviour
{
	public bool activateListenerOnEnable;
	public static CriAtomListener activeListener { get; private set; }

	void OnEnable() { if (activateListenerOnEnable) ActivateListener(); }

	public void ActivateListener() { activeListener = this; }
}
