using UnityEngine;

/// <summary>
/// Sits on a camera and renders it into renderTexture, which screen-distorting effects sample;
/// textureSize is the texel size (1/width, 1/height, width, height).
/// </summary>
public class ScreenEffects : MonoBehaviour
{
	public RenderTexture renderTexture;
	public Vector4 textureSize;

	void Awake()
	{
		renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
		textureSize = new Vector4(1f / Screen.width, 1f / Screen.height, Screen.width, Screen.height);
		GetComponent<Camera>().targetTexture = renderTexture;
	}
}
