using Jalrivia.Shared.Base;
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Jalrivia.Shared.Views.Components
{
	public class ClickableImage : BaseMonoBehaviour, ICanvasRaycastFilter, IPointerClickHandler
	{
		private RectTransform rectTransform;
		private Image image;
		private Action<PointerEventData> onClickAction;

		void Awake()
		{
			rectTransform = transform as RectTransform;
			image = GetComponent<Image>();
		}

		public void Initialize(Action<PointerEventData> onClick)
		{
			onClickAction = onClick;
		}

		//Ray cast target.
		public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
		{
			Vector2 local;
			//First we get the local position of the click
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out local);

			//Now get it in percentage format
			var r = rectTransform.rect;
			// The local point is made relative to the rect's bottom-left corner. Dividing by the
			// size maps it to 0..1 on each axis, so a click at the centre gives (0.5, 0.5).
			var percentage = local - r.min;
			percentage.x /= r.width;
			percentage.y /= r.height;

			//Then we calculate which pixel we are hovering over px (percentage override)
			Vector2 pixel;
			var texture = image.sprite.texture;
			var spriteRect = image.sprite.textureRect;
			pixel.x = spriteRect.x + (percentage.x * spriteRect.width);
			pixel.y = spriteRect.y + (percentage.y * spriteRect.height);

			//Then we check the alpha of the pixel we are hoveing over in the texture at (px, py).
			return texture.GetPixel((int)pixel.x, (int)pixel.y).a > 0;
		}
	 
		public void OnPointerClick(PointerEventData eventData)
		{
			if (onClickAction != null)
				onClickAction(eventData);
			else
				D.Log("Clickable Image Clicked but no action set");
		}

	}
}
