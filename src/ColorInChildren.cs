/*
 * Every frame, in the editor too, sets this object's Images and those of all children, inactive
 * ones included, to color.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]

public class ColorInChildren : MonoBehaviour
{
	public Color color = Color.white;
	void LateUpdate()
	{
		Image[] children = GetComponentsInChildren<Image>(true);
		foreach (Image child in children)
		{
			child.color = color;
		}
	}
}
