/*
 * Spins the RectTransform clockwise by 5 degrees each frame, so its speed depends on the frame
 * rate.
 */
using UnityEngine;

public class BattleTestRotateComponent : MonoBehaviour
{
	public RectTransform rect;

	void Update()
	{
		rect.Rotate (new Vector3 (0.0f, 0.0f, -5.0f));
	}
}
