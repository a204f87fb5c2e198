/*
 * Tracks single touches against an optional frame and reports them through three events instead of
 * the usual recognized event: a touch starts being tracked, moves while tracked, or stops being
 * tracked. TouchKit feeds touches into touchesBegan, touchesMoved and touchesEnded. Each of these
 * updates the shared _trackingTouches list and the recognizer state before raising its event, so a
 * handler sees the state already changed. A touch can start being tracked when it begins, or later
 * when it first moves inside the frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Jalrivia.GameSystem.CustomGestures
{

	/// <summary>
	/// touch tracking gesture recognizer. Subclass of TKAbstractGestureRecognizer.
	/// </summary>
    public class TouchGestureRecognizer : TKAbstractGestureRecognizer
    {
        #region Events
        public event Action<TouchGestureRecognizer, TKTouch> onEnteredEvent;
        public event Action<TouchGestureRecognizer, TKTouch> onMovedEvent;
        public event Action<TouchGestureRecognizer, TKTouch> onExitedEvent;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TouchGestureRecognizer"/> class.
        /// </summary>
        /// <param name="frame">Frame.</param>
        public TouchGestureRecognizer(TKRect? frame = null)
        {	
			alwaysSendTouchesMoved = true;
			// The frame is optional, and touchesMoved tests each touch against it through
			// isTouchWithinBoundaryFrame.
			boundaryFrame = frame;
        }

		#region Event Dispatchers
        private void onTouchEntered(TKTouch touch)
        {
            if (onEnteredEvent != null)
            {
                onEnteredEvent(this, touch);
            }
        }

        private void onTouchMoved(TKTouch touch)
        {
            if (onMovedEvent != null)
            {
                onMovedEvent(this, touch);
            }
        }

        private void onTouchExited(TKTouch touch)
        {
            if (onExitedEvent != null)
            {
                onExitedEvent(this, touch);
            }
        }
        #endregion

		/// <summary>
		/// Left empty because recognition is reported through the three touch events, not the base
		/// recognized event.
		/// </summary>
		internal override void fireRecognizedEvent() {}

		#region Touch processing
		// common touchesBegan implementation
		internal override bool touchesBegan( List<TKTouch> touches )
		{
			// Only the first touch in the Began phase is added and reported, and the method
			// returns right after it. It returns false when no touch began or the state is not
			// Possible.
			if( state != TKGestureRecognizerState.Possible )
				return false;

			for( var i = 0; i < touches.Count; i++ )
			{
				if (touches[i].phase == TouchPhase.Began)
				{
					_trackingTouches.Add( touches[i] );
					state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
					onTouchEntered(touches[i]);
					return true;
				}
			}

			return false;
		}


		// common touchesMoved implementation
		internal override void touchesMoved( List<TKTouch> touches )
		{
			for( var i = 0; i < touches.Count; i++ )
			{
				var within = this.isTouchWithinBoundaryFrame( touches[i] );	
				var tracking = this._trackingTouches.Contains(touches[i]);
				// There are three cases. A tracked touch still inside raises a move, an untracked
				// touch inside starts tracking, and a tracked touch that left stops tracking. An
				// untracked touch outside is ignored.
				if (tracking == true && within != false)
				{
					onTouchMoved(touches[i]);
				}
				// this is the first time the touch has been moved within the recognizer
				else if (!tracking && within != false)
				{
					this._trackingTouches.Add( touches[i] );
					state = TKGestureRecognizerState.RecognizedAndStillRecognizing;
					onTouchEntered(touches[i]);
				}
				// The touch has been moved and is no longer within the recognizer.
				else if (tracking && !within)
				{
					this._trackingTouches.Remove( touches[i] );
					state = TKGestureRecognizerState.FailedOrEnded;
					onTouchExited(touches[i]);
				}
			}
		}


		// common touchesEnded implementation
		internal override void touchesEnded( List<TKTouch> touches )
		{
			for( var i = 0; i < touches.Count; i++ )
			{
				if (touches[i].phase == TouchPhase.Ended && _trackingTouches.Contains(touches[i]))
				{
					_trackingTouches.Remove( touches[i] );
					state = TKGestureRecognizerState.FailedOrEnded;
					onTouchExited(touches[i]);
				}
			}
		}
		#endregion
    }
}
