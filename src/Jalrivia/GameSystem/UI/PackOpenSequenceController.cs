/*
 * Plays a pack's three timeline sequences in a fixed order: the pre sequence, then the idle
 * sequence until OpenPack is called, then the post sequence. StartSequence must run first, because
 * it attaches the finish listeners that chain the sequences and stores the five callbacks the
 * owner is told through. The idle sequence is checked only when one of its passes finishes, so the
 * post sequence starts at the end of the idle pass during which OpenPack was called. Shutdown
 * removes every finish listener.
 */
using Jalrivia.Shared.Base;
using Flux;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Jalrivia.GameSystem.UI
{
    public class PackOpenSequenceController : BaseMonoBehaviour
    {
        public FSequence PreSequence;
        public FSequence IdleSequence;
        public FSequence PostSequence;
        public Transform CameraRoot;
        public int TrailToUse = 0;

        private Action OnTapCallback;
        private Action OnFinishedPreCallback;
        private Action OnFinishedIdleCallback;
        private Action OnFinishedOpenCallback;
        private Action OnPlayOpenParticlesCallback;
        private Action OnPlayCameraAnimCallback;

        /// <summary>
        /// Set by OpenPack and read when an idle pass finishes. It is cleared there, so each
        /// OpenPack call starts the post sequence only once.
        /// </summary>
        private bool canStartPost = false;

        /// <summary>
        /// The pre sequence starts playing as soon as its listener is attached. The callbacks are
        /// stored afterwards, so they must not be needed during that same call. Shutdown undoes the
        /// three AddListener calls.
        /// </summary>
        public void StartSequence(Action finishedPreCallback, Action finishedIdleCallback, Action finishedOpenCallback, Action playOpenParticlesCallback, Action playCameraAnimCallback)
        {
            PreSequence.OnFinishedCallback.AddListener(OnFinishedPreSequence);
            IdleSequence.OnFinishedCallback.AddListener(OnFinishedIdleSequence);
            PostSequence.OnFinishedCallback.AddListener(OnFinishedPostSequence);
            PreSequence.Play();

            OnFinishedPreCallback = finishedPreCallback;
            OnFinishedIdleCallback = finishedIdleCallback;
            OnFinishedOpenCallback = finishedOpenCallback;
            OnPlayOpenParticlesCallback = playOpenParticlesCallback;
            OnPlayCameraAnimCallback = playCameraAnimCallback;
        }

        public void OpenPack()
        {
            canStartPost = true;
        }

        public void Shutdown()
        {
            PreSequence.OnFinishedCallback.RemoveAllListeners();
            IdleSequence.OnFinishedCallback.RemoveAllListeners();
            PostSequence.OnFinishedCallback.RemoveAllListeners();
        }

        /// <summary>
        /// Unity calls this when the mouse is released over the same collider it was pressed on. A
        /// tap on the pack invokes the first callback passed to StartSequence, and does nothing if
        /// StartSequence has not run.
        /// </summary>
        private void OnMouseUpAsButton()
        {
            if (OnFinishedPreCallback != null)
            {
                OnFinishedPreCallback();
            }
        }

        /// <summary>
        /// Chains the pre sequence into the idle sequence. This listener is attached only in
        /// StartSequence.
        /// </summary>
        public void OnFinishedPreSequence(FSequence sequence)
        {
            PreSequence.Stop(true);
            IdleSequence.Play();
        }

        public void OnFinishedIdleSequence(FSequence sequence)
        {
            // Without OpenPack, nothing happens here, so the idle sequence keeps repeating. When
            // the flag is set, Loop is cleared and the sequence is stopped before the post
            // sequence plays, so idle does not run again on top of it.
            if (canStartPost)
            {
                IdleSequence.Loop = false;
                IdleSequence.Stop();
                PostSequence.Play();
                canStartPost = false;
                if (OnFinishedIdleCallback != null)
                {
                    OnFinishedIdleCallback();
                }
            }
        }

        /// <summary>
        /// Reports the end of the whole opening through the third StartSequence callback.
        /// </summary>
        public void OnFinishedPostSequence(FSequence sequence)
        {
            if (OnFinishedOpenCallback != null)
            {
                OnFinishedOpenCallback();
            }
        }

        /// <summary>
        /// Forwards to the stored particle callback, and does nothing before StartSequence has
        /// stored one.
        /// </summary>
        public void OnPlayPackOpenParticles()
        {
            if (OnPlayOpenParticlesCallback != null)
            {
                OnPlayOpenParticlesCallback();
            }
        }

        /// <summary>
        /// Forwards to the stored camera callback, with the same null guard as the particle hook.
        /// </summary>
        public void OnPlayPackOpenCameraPan()
        {
            if (OnPlayCameraAnimCallback != null)
            {
                OnPlayCameraAnimCallback();
            }
        }
    }

}
