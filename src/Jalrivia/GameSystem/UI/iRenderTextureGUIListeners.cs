namespace Jalrivia.GameSystem.UI
{
	using UnityEngine.EventSystems;

	/// <summary>
	/// Receives the clicks RenderTextureGUIController forwards to the objects under the pointer.
	/// </summary>
	public interface iRenderTextureGUIClickListener
	{
		void OnPointerClick(PointerEventData data);
	}

	/// <summary>
	/// Receives the drags RenderTextureGUIController forwards.
	/// </summary>
	public interface iRenderTextureGUIDragListener
	{
		void OnBeginDrag(PointerEventData data);
		void OnDrag(PointerEventData data);
		void OnEndDrag(PointerEventData data);
	}
}
