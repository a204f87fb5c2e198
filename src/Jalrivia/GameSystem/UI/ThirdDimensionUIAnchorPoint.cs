/*
 * A UI Graphic that stands in for a three-dimensional object whose view is shown in a RawImage.
 * When SendClickEvent is set, clicks on that image are forwarded to the assigned
 * IThirdDimensionUIObject. FadeIn fades the image from transparent to opaque.
 */
namespace Jalrivia.GameSystem.UI {
	using UnityEngine;
	using UnityEngine.UI;

	public class ThirdDimensionUIAnchorPoint : Graphic {
		public IThirdDimensionUIObject ThirdDimensionObject { get; set; }

		public Vector3 EulerRotation;

		public RawImage RenderTextureImage;
		public bool SendClickEvent;
		private Button button;

		protected override void Awake() {
			base.Awake();
			// Uses RenderTextureImage or else the first child RawImage, and reuses its Button or
			// adds one. Without an image, no click is wired.
			if (SendClickEvent) {
				var image = RenderTextureImage;
				if (image == null) {
					image = GetComponentInChildren<RawImage>();
				}
				if (image != null && button == null) {
					button = image.GetComponent<Button>();
					if (button == null) {
						button = image.gameObject.AddComponent<Button>();
					}
				}
				if (button != null) {
					button.onClick.AddListener(ObjectClicked);
				}
			}
		}

		protected override void OnDestroy() {
			base.OnDestroy();
			if (button != null) {
				button.onClick.RemoveListener(ObjectClicked);
			}
		}

		public void FadeIn() {
			if (RenderTextureImage == null) {
				return;
			}
			RenderTextureImage.color = Color.clear;
			// Alpha goes from 0 to 1 over one second with easeOutQuad, and RGB is forced to white.
			LeanTween.value(RenderTextureImage.gameObject, (val, ratio) => { RenderTextureImage.color = new Color(1f, 1f, 1f, val); }, 0f, 1f, 1f).setEase(LeanTweenType.easeOutQuad);
		}

		private void ObjectClicked() {
			// Clicks are ignored until ThirdDimensionObject is assigned.
			if (ThirdDimensionObject != null) {
				ThirdDimensionObject.ObjectClicked();
			}
		}
	}
}
