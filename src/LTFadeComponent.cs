/*
 * Fades a CanvasGroup's alpha with LeanTween between two set values, after an optional delay. On
 * Awake it can start a fade-in by itself. Callers can also run IE_Fade as a coroutine to fade
 * either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class LTFadeComponent : MonoBehaviour
{
	public bool PlayOnAwake = true;

	private CanvasGroup canvasGroup;

	public float from;

	public float to = 1f;

	public float duration = 1f;

	public LeanTweenType FadeType = LeanTweenType.easeInBack;

	public float delay;

	private void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		if (PlayOnAwake)
		{
			StartCoroutine(IE_Fade(fadeIn: true));
		}
	}

	public IEnumerator IE_Fade(bool fadeIn)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		// Fading out swaps the endpoints. With from=0 and to=1, a fade-in goes 0→1 and a fade-out
		// goes 1→0.
		float from = ((!fadeIn) ? this.to : this.from);
		float to = ((!fadeIn) ? this.from : this.to);
		// Alpha is set before the tween starts so it runs from the chosen endpoint, not from
		// whatever alpha is showing now.
		canvasGroup.alpha = from;
		LeanTween.alphaCanvas(canvasGroup, to, duration).setEase(FadeType).setOnComplete(() =>
		{
		});
	}
}
