/*
 * Positions a call-out arrow and message box over the UI canvas. Awake keeps this instance and
 * destroys any other ScrimDialog that FindObjectOfType returns. PlaceCallOut rotates the arrow and
 * places both rects at paddings scaled by ConvertAspectRatio against a 1920x1080 reference size.
 * ReparentChildren moves those two rects under another transform.
 */
namespace Jalrivia.GameSystem.UI {
	using Jalrivia.Shared.Base;
	using Jalrivia.Shared.Extensions;
	using Jalrivia.Shared.Managers;
	using Jalrivia.Shared.Views.Components;
	using UnityEngine.UI;
	using UnityEngine;

	public class ScrimDialog : BaseMonoBehaviour {
		public Text Title;
		public Text Message;
		public RectTransform MessageContainer;
		public RectTransform CallOutArrow;
		private float defaultAspectRatio;
		private float currentAspectRatio;
		private float defaultScreenWidth = 1920;
		private float defaultScreenHeight = 1080;

		private void Awake() {
			defaultAspectRatio = defaultScreenWidth / defaultScreenHeight;
			currentAspectRatio = Screen.width / (float)Screen.height;

			// When another ScrimDialog exists, this one survives: the other has its arrow and
			// message container reparented and its GameObject destroyed.
			ScrimDialog other = FindObjectOfType<ScrimDialog>();
			if (other != this) {
				other.ReparentChildren(other.transform, true);
				Destroy(other.gameObject);
			}
		}

		/// <summary>
		/// A null parent leaves both rects untouched. Without retainWorldPos, both rotations are
		/// reset to identity, so they take on the new parent's orientation.
		/// </summary>
		public void ReparentChildren(Transform newParent, bool retainWorldPos) {
			if (newParent != null) {
				CallOutArrow.transform.SetParent(newParent, retainWorldPos);
				MessageContainer.transform.SetParent(newParent, retainWorldPos);
				if (!retainWorldPos) {
					CallOutArrow.transform.rotation = Quaternion.identity;
					MessageContainer.transform.rotation = Quaternion.identity;
				}
			}
		}

		public void PlaceCallOut(RectTransform buttonTransform, float arrowAngleOffPositiveYAxis, Vector2 callOutPadding, Vector2 messagePadding) {
			//Convert to Aspect Ratio
			callOutPadding = ConvertAspectRatio(callOutPadding);
			messagePadding = ConvertAspectRatio(messagePadding);

			Vector2 rectTransformScreenPosition = buttonTransform.ScreenPositionOfRectTransform(UICanvas.Instance.RectTransform, Shared.Base.Singleton<ViewManager>.Instance.GUICamera);
			Rect transformSize = UICanvas.Instance.RectTransform.rect;
			// The negative Z angle turns the arrow clockwise from +Y: 90 points it along +X, and
			// 180 points it straight down.
			Quaternion rotation = Quaternion.Euler(0, 0, -arrowAngleOffPositiveYAxis);
			CallOutArrow.transform.rotation = rotation;

			CallOutArrow.anchoredPosition = callOutPadding;
			MessageContainer.anchoredPosition = messagePadding;
		}

		private Vector2 ConvertAspectRatio(Vector2 position) {
			Rect transformSize = UICanvas.Instance.RectTransform.rect;
			// Each axis factor is the smaller size divided by the larger, so it is never above 1.
			// A canvas 960 wide gives 960/1920 = 0.5, and one 3840 wide gives 1920/3840 = 0.5, so
			// both shrink the padding by half.
			float differenceX = (defaultScreenWidth >= transformSize.width) ? transformSize.width / defaultScreenWidth : defaultScreenWidth / transformSize.width;
			float differenceY = (defaultScreenHeight >= transformSize.height) ? transformSize.height / defaultScreenHeight : defaultScreenHeight / transformSize.height;
			return new Vector2(position.x * differenceX, position.y * differenceY);
		}
	}
}
