using System;
using UnityEngine;

namespace Jalrivia.Shared.Utilities
{
	/// <summary>
	/// A one-shot timer on its own GameObject: StartTimer counts DurationSec seconds of game time,
	/// then OnComplete runs and the GameObject is destroyed.
	/// </summary>
	public class CountDownTimer : MonoBehaviour
	{
		public float DurationSec;
		public Action OnComplete;

		private float remaining;
		private bool running;

		public void StartTimer()
		{
			remaining = DurationSec;
			running = true;
		}

		private void Update()
		{
			if (!running) return;

			remaining -= Time.deltaTime;
			if (remaining > 0f) return;

			running = false;
			if (OnComplete != null) OnComplete();
			Destroy(gameObject);
		}
	}
}
