/*
 * Routes TouchKit gestures to game callbacks along with the GameObject under the touch. The
 * constructor builds one recognizer per gesture type, hooks each recognizer's events to a private
 * handler, and registers them all with TouchKit. Each handler raycasts from the gesture's screen
 * position through SendRayCast. It then passes the recognizer and the hit object, or null, to the
 * matching public Action if one is assigned. A single shared instance is created lazily through
 * Instance.
 */
using UnityEngine;
using System;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.CustomGestures;

namespace Jalrivia.GameSystem
{
	public class InputManager
	{
		#region Private Variables
		public Action<TKTapRecognizer, GameObject> OnTapAction;
		public Action<TKPanRecognizer, GameObject> OnPanAction;
		public Action<TKPanRecognizer, GameObject> OnPanActionCompleted;
		public Action<TKPinchRecognizer, GameObject> OnPinchAction;
		public Action<TKPinchRecognizer, GameObject> OnPinchActionCompleted;
		public Action<TKLongPressRecognizer, GameObject> OnLongPressAction;
		public Action<TKLongPressRecognizer, GameObject> OnLongPressActionCompleted;
        public Action<TKRotationRecognizer, GameObject> OnRotationAction;
        public Action<TKRotationRecognizer, GameObject> OnRotationActionCompleted;

        // touch
        public Action<TouchGestureRecognizer, TKTouch, GameObject> OnTouchStarted;
        public Action<TouchGestureRecognizer, TKTouch, GameObject> OnTouchMoved;
        public Action<TouchGestureRecognizer, TKTouch, GameObject> OnTouchEnded;

        private static InputManager _instance;
		public bool _shouldIgnoreUI=true;

		public LayerMask IgnoreLayersMask = (1 << 2); // (1 << 2) == IgnoreRaycast layer
		#endregion

		#region Setup - Destroy
		public InputManager()
		{
			PanRecognizer = new TKPanRecognizer (0.2F);
			TapRecognizer = new TKTapRecognizer ();
			PinchRecognizer = new TKPinchRecognizer ();
			LongPressRecognizer = new TKLongPressRecognizer ();
			RotationRecognizer = new TKRotationRecognizer ();
			TouchRecognizer = new TouchGestureRecognizer();

			// Pan is limited to one finger, and a long press needs half a second.
			// SetLongPressForFridge and UnSetLongPressForFridge change and restore that duration.
			PanRecognizer.maximumNumberOfTouches = 1;
			LongPressRecognizer.minimumPressDuration = 0.5F;

			// Event handlers are attached once here, so SubscribeRecognizers can be called again
			// later without attaching them twice.
			SubscribeBasicEvents();
			SubscribeRecognizers();
		}

		// Recognizers
		TKTapRecognizer TapRecognizer {
			get;
			set;
		}
		TKPanRecognizer PanRecognizer {
			get;
			set;
		}
		TKPinchRecognizer PinchRecognizer {
			get;
			set;
		}
		TKLongPressRecognizer LongPressRecognizer {
			get;
			set;
		}
        TKRotationRecognizer RotationRecognizer
        {
            get;
            set;
        }
        TouchGestureRecognizer TouchRecognizer {
            get;
            set;
        }
       

		void SubscribeBasicEvents()
		{
			TapRecognizer.gestureRecognizedEvent += OnTap;

			PanRecognizer.gestureRecognizedEvent += OnPan;
			PanRecognizer.gestureCompleteEvent += OnPanCompleted;

			PinchRecognizer.gestureRecognizedEvent += OnPinch;
			PinchRecognizer.gestureCompleteEvent += OnPinchCompleted;

			LongPressRecognizer.gestureRecognizedEvent += OnLongPress;
			LongPressRecognizer.gestureCompleteEvent += OnLongCompleted;

            RotationRecognizer.gestureRecognizedEvent += OnRotation;
            RotationRecognizer.gestureCompleteEvent += OnRotationCompleted;

            TouchRecognizer.onEnteredEvent += OnTouchStartedTrack;
            TouchRecognizer.onMovedEvent += OnTouchMovedTrack;
            TouchRecognizer.onExitedEvent += OnTouchEndedTrack;
        }

		public void SubscribeRecognizers()
		{
			// Clearing TouchKit first stops repeated calls from registering the same recognizers
			// twice. It also drops any recognizer added to TouchKit outside this class.
			UnsubscribeRecognizers();

			TouchKit.addGestureRecognizer(PanRecognizer);
			TouchKit.addGestureRecognizer(TapRecognizer);
			TouchKit.addGestureRecognizer(PinchRecognizer);
			TouchKit.addGestureRecognizer(LongPressRecognizer);
            TouchKit.addGestureRecognizer(RotationRecognizer);
            TouchKit.addGestureRecognizer(TouchRecognizer);
        }

		public void UnsubscribeRecognizers()
		{
			TouchKit.removeAllGestureRecognizers();
		}

		public void WipeActions()
		{
			// Only the tap, pan, pinch and long press callbacks are cleared; the rotation and
			// touch callbacks keep their handlers.
			OnTapAction = null;

			OnPanAction = null;
			OnPanActionCompleted = null;

			OnPinchAction = null;
			OnPinchActionCompleted = null;

			OnLongPressAction = null;
			OnLongPressActionCompleted = null;
		}

		public void DirtyWipeRecognizer (TKAbstractGestureRecognizer recognizer)
		{
			// Clears the callbacks, empties TouchKit, and replaces the tap, pan, pinch and long
			// press recognizers with fresh ones wired to the same handlers. The new recognizers
			// are not registered with TouchKit, so no gestures arrive until SubscribeRecognizers
			// runs. The new pan recognizer gets 0.5 instead of the constructor's 0.2, and the pan
			// touch limit and long press duration are not reapplied. The rotation and touch
			// recognizers are kept as they are.
			WipeActions();
			UnsubscribeRecognizers();

			PanRecognizer = new TKPanRecognizer (0.5F);
			TapRecognizer = new TKTapRecognizer ();
			PinchRecognizer = new TKPinchRecognizer ();
			LongPressRecognizer = new TKLongPressRecognizer ();

			TapRecognizer.gestureRecognizedEvent += OnTap;
			PanRecognizer.gestureRecognizedEvent += OnPan;
			PanRecognizer.gestureCompleteEvent += OnPanCompleted;
			PinchRecognizer.gestureRecognizedEvent += OnPinch;
			PinchRecognizer.gestureCompleteEvent += OnPinchCompleted;
			LongPressRecognizer.gestureRecognizedEvent += OnLongPress;
			LongPressRecognizer.gestureCompleteEvent += OnLongCompleted;
		}
		#endregion

		#region Main
		void OnTap (TKTapRecognizer r)
		{
			GameObject affectedGameObject = SendRayCast (r.touchLocation ());
			if (OnTapAction != null) {
				OnTapAction (r, affectedGameObject);
			}
		}

		void OnPan (TKPanRecognizer r)
		{
			GameObject affectedGameObject = SendRayCast (r.touchLocation ());
			if (OnPanAction != null) {
				OnPanAction (r, affectedGameObject);
			}
		}

		void OnPanCompleted (TKPanRecognizer r)
		{
			// Uses the pan's endPoint rather than touchLocation, so the hit object is whatever
			// lies under the point where the pan finished.
			GameObject affectedGameObject = SendRayCast (r.endPoint);
			if (OnPanActionCompleted != null) {
				OnPanActionCompleted (r, affectedGameObject);
			}
		}

		void OnPinch (TKPinchRecognizer r)
		{
			GameObject affectedGameObject = SendRayCast (r.touchLocation ());
			if (OnPinchAction != null) {
				OnPinchAction (r, affectedGameObject);
			}
		}

		void OnPinchCompleted (TKPinchRecognizer r)
		{
			GameObject affectedGameObject = SendRayCast (r.touchLocation ());
			if (OnPinchActionCompleted != null) {
				OnPinchActionCompleted (r, affectedGameObject);
			}
		}

		void OnLongPress (TKLongPressRecognizer r)
		{
			GameObject affectedGameObject = SendRayCast (r.touchLocation ());
			if (OnLongPressAction != null) {
				OnLongPressAction (r, affectedGameObject);
			}
		}

		void OnLongCompleted (TKLongPressRecognizer r)
		{
			GameObject affectedGameObject = SendRayCast (r.touchLocation ());
			if (OnLongPressActionCompleted != null) {
				OnLongPressActionCompleted (r, affectedGameObject);
			}
		}
        void OnRotation(TKRotationRecognizer r)
        {
            GameObject affectedGameObject = SendRayCast(r.touchLocation());
            if (OnRotationAction != null)
            {
                OnRotationAction(r, affectedGameObject);
            }
        }
        void OnRotationCompleted(TKRotationRecognizer r)
        {
            GameObject affectedGameObject = SendRayCast(r.touchLocation());
            if (OnRotationActionCompleted != null)
            {
                OnRotationActionCompleted(r, affectedGameObject);
            }
        }

        void OnTouchStartedTrack (TouchGestureRecognizer r, TKTouch touch)
        {
            // Touch handlers raycast from the position of the individual touch rather than from a
            // recognizer location.
            GameObject affectedGameObject = SendRayCast(touch.position);
            if (OnTouchStarted != null)
            {
                OnTouchStarted(r, touch, affectedGameObject);
            }
        }
        void OnTouchMovedTrack (TouchGestureRecognizer r, TKTouch touch)
        {
            GameObject affectedGameObject = SendRayCast(touch.position);
            if (OnTouchMoved != null)
            {
                OnTouchMoved(r, touch, affectedGameObject);
            }
        }
        void OnTouchEndedTrack(TouchGestureRecognizer r, TKTouch touch)
        {
            GameObject affectedGameObject = SendRayCast(touch.position);
            if (OnTouchEnded != null)
            {
                OnTouchEnded(r, touch, affectedGameObject);
            }
        }

        GameObject SendRayCast(Vector2 pos)
		{
			// Returns null in three cases: _shouldIgnoreUI is set and RayPassesThroughUI returns
			// true, there is no main camera, or nothing is hit within 100 units.
			if( _shouldIgnoreUI && pos.RayPassesThroughUI() )
				return null;

			Camera mainCamera = Camera.main;
			if(mainCamera == null)
				return null;
			
			Ray ray = mainCamera.ScreenPointToRay(pos);
			RaycastHit hit;
			GameObject hitGameObject = null;

			// Inverting the mask turns it into the layers to test. With the default 1 << 2 = 4, ~4
			// sets every bit except bit 2, so every layer but Ignore Raycast can be hit.
			var mask = ~(int)IgnoreLayersMask;
			if(Physics.Raycast(ray, out hit, 100f, mask))
			{
				hitGameObject = hit.collider.gameObject;
			}
			return hitGameObject;
		}
		#endregion

		#region Static Methods
		public static InputManager Instance
		{
			get {
				// Created on first access, and the constructor registers the recognizers with
				// TouchKit, so the first read of Instance also registers them.
				if (_instance == null) {
					_instance = new InputManager();
				}
				return _instance;
			}
		}
		#endregion
		
		#region Public Methods
		public void SetLongPressForFridge()
		{
			// 0.15 seconds replaces the usual 0.5 until UnSetLongPressForFridge restores it.
			LongPressRecognizer.minimumPressDuration = 0.15F;
		}


		public void UnSetLongPressForFridge()
		{
			LongPressRecognizer.minimumPressDuration = 0.5F;
		}
		#endregion
	}
}
