// Stand-in for the TouchKit gesture plug-in: recognizers fed each frame with the engine's touches (Input.GetTouch).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

// The game's own recognizers override the internal touch handlers.
[assembly: InternalsVisibleTo("Game")]

public enum TKGestureRecognizerState
{
	Possible, Began, Recognized, RecognizedAndStillRecognizing, FailedOrEnded
}

public struct TKRect
{
	public float x, y, width, height;

	public TKRect(float x, float y, float width, float height)
	{
		this.x = x; this.y = y; this.width = width; this.height = height;
	}

	public bool contains(Vector2 point)
	{
		return point.x >= x && point.x <= x + width && point.y >= y && point.y <= y + height;
	}
}

// One finger, the same object from its first frame to its last.
public partial class TKTouch
{
	public readonly int fingerId;
	public Vector2 position;
	public TouchPhase phase;

	public TKTouch(int fingerId) { this.fingerId = fingerId; }
}

public abstract partial class TKAbstractGestureRecognizer
{
	public bool enabled = true;
	public TKRect? boundaryFrame;
	protected bool alwaysSendTouchesMoved;
	protected List<TKTouch> _trackingTouches = new List<TKTouch>();
	private TKGestureRecognizerState _state;

	// Becoming (still) recognized fires the recognizer's event.
	protected TKGestureRecognizerState state
	{
		get { return _state; }
		set
		{
			_state = value;
			if (value == TKGestureRecognizerState.Recognized || value == TKGestureRecognizerState.RecognizedAndStillRecognizing) fireRecognizedEvent();
		}
	}

	protected bool isTouchWithinBoundaryFrame(TKTouch touch)
	{
		return !boundaryFrame.HasValue || boundaryFrame.Value.contains(touch.position);
	}

	// Mean position of the tracked touches.
	public Vector2 touchLocation()
	{
		if (_trackingTouches.Count == 0) return Vector2.zero;
		float x = 0f, y = 0f;
		foreach (var t in _trackingTouches) { x += t.position.x; y += t.position.y; }
		return new Vector2(x / _trackingTouches.Count, y / _trackingTouches.Count);
	}

	internal abstract void fireRecognizedEvent();
	internal virtual bool touchesBegan(List<TKTouch> touches) { return false; }
	internal virtual void touchesMoved(List<TKTouch> touches) { }
	internal virtual void touchesEnded(List<TKTouch> touches) { }
	// Once a frame, after the touches.
	internal virtual void tick() { }

	internal void recognizeTouches(List<TKTouch> touches)
	{
		var began = touches.FindAll(t => t.phase == TouchPhase.Began && isTouchWithinBoundaryFrame(t));
		if (began.Count > 0) touchesBegan(began);
		var moved = touches.FindAll(t => t.phase == TouchPhase.Moved && (alwaysSendTouchesMoved || _trackingTouches.Contains(t)));
		if (moved.Count > 0) touchesMoved(moved);
		var ended = touches.FindAll(t => (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && _trackingTouches.Contains(t));
		if (ended.Count > 0) touchesEnded(ended);
		tick();
		if (_trackingTouches.Count == 0 && _state != TKGestureRecognizerState.Possible) _state = TKGestureRecognizerState.Possible;
	}

	protected static float Distance(TKTouch a, TKTouch b) { return Vector2.Distance(a.position, b.position); }

	// Ends tracking of the given touches; true when the gesture had been recognized and no touch is left.
	protected bool EndTracking(List<TKTouch> touches)
	{
		foreach (var t in touches) _trackingTouches.Remove(t);
		if (_trackingTouches.Count > 0) return false;
		bool recognized = _state == TKGestureRecognizerState.RecognizedAndStillRecognizing;
		_state = TKGestureRecognizerState.FailedOrEnded;
		return recognized;
	}
}

public partial class TouchKit : MonoBehaviour
{
	static TouchKit instance;
	readonly List<TKAbstractGestureRecognizer> recognizers = new List<TKAbstractGestureRecognizer>();
	readonly Dictionary<int, TKTouch> touches = new Dictionary<int, TKTouch>();

	static TouchKit Instance
	{
		get
		{
			if (instance == null)
			{
				var go = new GameObject("~TouchKit");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				instance = go.AddComponent<TouchKit>();
			}
			return instance;
		}
	}

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		Instance.recognizers.Add(recognizer);
	}

	public static void removeAllGestureRecognizers()
	{
		if (instance != null) instance.recognizers.Clear();
	}

	void Update()
	{
		var current = new List<TKTouch>();
		// Only the engine's touch list feeds the recognizers here, so mouse clicks produce no
		// gestures; TouchKit itself can simulate touches from the mouse in the editor.
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			TKTouch t;
			if (!touches.TryGetValue(touch.fingerId, out t)) touches[touch.fingerId] = t = new TKTouch(touch.fingerId) { position = touch.position };
			t.position = touch.position;
			t.phase = touch.phase;
			current.Add(t);
		}
		foreach (var r in recognizers.ToArray())
			if (r.enabled) r.recognizeTouches(current);
		foreach (var t in current)
			if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) touches.Remove(t.fingerId);
	}
}
