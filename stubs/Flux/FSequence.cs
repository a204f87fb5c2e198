// Stand-in for the Flux cut-scene plug-in: a sequence that plays nothing for its length, then reports it finished (again each loop).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Flux
{
	[Serializable]
	public partial class FSequenceEvent : UnityEvent<FSequence>
	{
	}

	public partial class FSequence : MonoBehaviour
	{
		// Seconds of scaled time one pass takes.
		public float Length = 1f;
		public bool Loop;
		public FSequenceEvent OnFinishedCallback = new FSequenceEvent();

		public bool IsPlaying { get; private set; }
		public float CurrentTime { get; private set; }

		public void Play()
		{
			CurrentTime = 0f;
			IsPlaying = true;
		}

		public void Stop()
		{
			Stop(false);
		}

		// reset: back to the start as well.
		public void Stop(bool reset)
		{
			IsPlaying = false;
			if (reset) CurrentTime = 0f;
		}

		void Update()
		{
			if (!IsPlaying) return;
			CurrentTime += Time.deltaTime;
			if (CurrentTime < Length) return;
			if (Loop) CurrentTime = 0f;
			else IsPlaying = false;
			OnFinishedCallback.Invoke(this);
		}
	}
}
