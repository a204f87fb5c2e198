namespace Jalrivia.GameSystem.UI
{
	using UnityEngine;

	/// <summary>
	/// A 3D object that ThirdDimensionUIService keeps placed over a 2D UI anchor.
	/// </summary>
	public interface IThirdDimensionUIObject
	{
		GameObject GameObject { get; }
		ThirdDimensionUIAnchorPoint AnchorPoint { get; set; }
		Vector3 GetCameraOffset();
		void UpdateObject();
		void SetPosition(Vector3 worldPosition, Camera threeDCamera);
		void OnCameraSet();
		void ObjectClicked();
	}
}
