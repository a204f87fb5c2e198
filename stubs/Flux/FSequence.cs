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

		bool playing;
		float time;

		public void Play()
		{
			Play(0f);
		}

		// startTime: seconds into the sequence to play from.
		public void Play(float startTime)
		{
			time = startTime;
			playing = true;
		}

		public void Stop()
		{
			Stop(false);
		}

		// reset: back to the start as well.
		public void Stop(bool reset)
		{
			playing = false;
			if (reset) time = 0f;
		}

		void Update()
		{
			if (!playing) return;
			time += Time.deltaTime;
			if (time < Length) return;
			if (Loop) time = 0f;
			else playing = false;
			OnFinishedCallback.Invoke(this);
		}
	}
}
