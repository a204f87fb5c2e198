// Stand-in for the TouchKit gesture plug-in: tap, pan, pinch, rotation and long press recognizers (distances in screen pixels).
using System;
using System.Collections.Generic;
using UnityEngine;

// One finger down and up again within maxDuration seconds, moving less than maxDistance.
public partial class TKTapRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKTapRecognizer> gestureRecognizedEvent;
	/// <summary>
	/// These limits are fixed constants, and only one tap with one finger is recognized. TouchKit's
	/// tap recognizer instead takes its tap count, touch count and movement limit as settings.
	/// </summary>
	const float maxDuration = 0.5f, maxDistance = 20f;
	float startTime;
	Vector2 start;

	internal override void fireRecognizedEvent() { if (gestureRecognizedEvent != null) gestureRecognizedEvent(this); }

	internal override bool touchesBegan(List<TKTouch> touches)
	{
		if (_trackingTouches.Count > 0) return false;
		_trackingTouches.Add(touches[0]);
		startTime = Time.unscaledTime;
		start = touches[0].position;
		state = TKGestureRecognizerState.Began;
		return true;
	}

	internal override void touchesMoved(List<TKTouch> touches)
	{
		if (Vector2.Distance(touches[0].position, start) > maxDistance) EndTracking(touches);
	}

	internal override void touchesEnded(List<TKTouch> touches)
	{
		bool tap = state == TKGestureRecognizerState.Began && Time.unscaledTime - startTime <= maxDuration;
		if (tap) state = TKGestureRecognizerState.Recognized;
		EndTracking(touches);
	}
}

// Recognized (each move) once the touches have moved minimumDistance from where they began; complete when they lift.
public partial class TKPanRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;
	public int maximumNumberOfTouches = 2;
	float minimumDistance;
	Vector2 startPoint;
	public Vector2 endPoint;

	public TKPanRecognizer(float minimumDistance = 0f) { this.minimumDistance = minimumDistance; }

	internal override void fireRecognizedEvent() { if (gestureRecognizedEvent != null) gestureRecognizedEvent(this); }

	internal override bool touchesBegan(List<TKTouch> touches)
	{
		foreach (var t in touches)
			if (_trackingTouches.Count < maximumNumberOfTouches) _trackingTouches.Add(t);
		startPoint = touchLocation();
		return true;
	}

	internal override void touchesMoved(List<TKTouch> touches)
	{
		endPoint = touchLocation();
		if (state == TKGestureRecognizerState.RecognizedAndStillRecognizing || Vector2.Distance(endPoint, startPoint) >= minimumDistance)
			state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
	}

	internal override void touchesEnded(List<TKTouch> touches)
	{
		endPoint = touchLocation();
		if (EndTracking(touches) && gestureCompleteEvent != null) gestureCompleteEvent(this);
	}
}

// Two fingers; deltaScale is the change of their distance since the last move, relative to the distance they began at.
public partial class TKPinchRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKPinchRecognizer> gestureRecognizedEvent;
	public event Action<TKPinchRecognizer> gestureCompleteEvent;
	public float deltaScale;
	float startDistance, lastDistance;

	internal override void fireRecognizedEvent() { if (gestureRecognizedEvent != null) gestureRecognizedEvent(this); }

	internal override bool touchesBegan(List<TKTouch> touches)
	{
		foreach (var t in touches)
			if (_trackingTouches.Count < 2) _trackingTouches.Add(t);
		if (_trackingTouches.Count == 2) startDistance = lastDistance = Distance(_trackingTouches[0], _trackingTouches[1]);
		return true;
	}

	internal override void touchesMoved(List<TKTouch> touches)
	{
		if (_trackingTouches.Count < 2 || startDistance <= 0f) return;
		float d = Distance(_trackingTouches[0], _trackingTouches[1]);
		deltaScale = (d - lastDistance) / startDistance;
		lastDistance = d;
		state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
	}

	internal override void touchesEnded(List<TKTouch> touches)
	{
		if (EndTracking(touches) && gestureCompleteEvent != null) gestureCompleteEvent(this);
	}
}

// Two fingers turning: recognized on each move of both; complete when they lift.
public partial class TKRotationRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKRotationRecognizer> gestureRecognizedEvent;
	public event Action<TKRotationRecognizer> gestureCompleteEvent;

	internal override void fireRecognizedEvent() { if (gestureRecognizedEvent != null) gestureRecognizedEvent(this); }

	internal override bool touchesBegan(List<TKTouch> touches)
	{
		foreach (var t in touches)
			if (_trackingTouches.Count < 2) _trackingTouches.Add(t);
		return true;
	}

	internal override void touchesMoved(List<TKTouch> touches)
	{
		if (_trackingTouches.Count < 2) return;
		state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
	}

	internal override void touchesEnded(List<TKTouch> touches)
	{
		if (EndTracking(touches) && gestureCompleteEvent != null) gestureCompleteEvent(this);
	}
}

// One finger held minimumPressDuration seconds without moving allowableMovement; complete when it lifts.
public partial class TKLongPressRecognizer : TKAbstractGestureRecognizer
{
	public event Action<TKLongPressRecognizer> gestureRecognizedEvent;
	public event Action<TKLongPressRecognizer> gestureCompleteEvent;
	public float minimumPressDuration = 0.5f;
	const float allowableMovement = 20f;
	float startTime;
	Vector2 start;

	internal override void fireRecognizedEvent() { if (gestureRecognizedEvent != null) gestureRecognizedEvent(this); }

	internal override bool touchesBegan(List<TKTouch> touches)
	{
		if (_trackingTouches.Count > 0) return false;
		_trackingTouches.Add(touches[0]);
		startTime = Time.unscaledTime;
		start = touches[0].position;
		state = TKGestureRecognizerState.Began;
		return true;
	}

	internal override void touchesMoved(List<TKTouch> touches)
	{
		if (state == TKGestureRecognizerState.Began && Vector2.Distance(touches[0].position, start) > allowableMovement) EndTracking(touches);
	}

	internal override void tick()
	{
		if (state == TKGestureRecognizerState.Began && Time.unscaledTime - startTime >= minimumPressDuration)
			state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
	}

	internal override void touchesEnded(List<TKTouch> touches)
	{
		if (EndTracking(touches) && gestureCompleteEvent != null) gestureCompleteEvent(this);
	}
}
