/*
 * Drives the mystery-character reveal for one pack reward character. Initalize must supply the
 * item view before StartCharacterSequence runs. StartCharacterSequence fires the Load animation
 * and asks FighterPreviewService for a circling preview. Once the preview's in-game model is set,
 * the controller keeps that preview, fires Open and spins CharacterRoot every frame.
 * ShowFighterPreview, reached through the sequence callbacks, then tells the view to reveal itself
 * and moves the preview under CharacterRoot.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Services;

namespace Jalrivia.GameSystem.UI
{
    public class CharacterSequenceController : BaseMonoBehaviour
    {
        public Animator MysteryAnimator;
        public GameObject CharacterRoot;
        public GameObject MysteryCharacter;
        public CharacterSequenceCallbacks CallbackController;
        public float CameraRotationSpeed = 550f;
        public float CameraYOffset = 0.5f;

        private FighterPreviewInstance fighterPreview;
        private PackRewardCharacterItemView characterView;

        public ThirdDimensionUIAnchorPoint AnchorPoint { get; set; }

        void Awake()
        {
            MysteryAnimator.SetBool("FromFragment", true);
            MysteryAnimator.SetTrigger("Start");
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DestroyPreview();
        }

        void Update()
        {
            if (fighterPreview != null)
            {
                // Rotation speed is in degrees per second, scaled by frame time so the spin does
                // not depend on frame rate; at 550 and a 0.02 s frame, that is 11 degrees per
                // frame.
                CharacterRoot.transform.Rotate(Vector3.up, CameraRotationSpeed * Time.deltaTime);
            }
        }

        public void Initalize(PackRewardCharacterItemView view)
        {
            characterView = view;
        }

        public void StartCharacterSequence()
        {
            MysteryAnimator.SetTrigger("Load");
            Debug.Log("start new character sequence-----------------");

            MysteryCharacter.SetActive(true);
            // The preview distance is CharacterRoot's distance from the world origin; a root at
            // (0, 0, 5) gives 5.
            FighterPreviewService.Instance.CreatePreview(characterView.FighterInfo, AnchorPoint, Vector3.Distance(Vector3.zero, CharacterRoot.transform.position), 0f, Vector3.zero, preview =>
            {
                preview.InGameModelSet += FighterPreview_InGameModelSet;
            }, FighterPreview.eCameraMode.Circling);
        }

        public void DestroyPreview()
        {
            // Asks the service to clear every preview it holds, not only this one. The completion
            // callback is empty.
            FighterPreviewService.Instance.DestroyAllPreviews(()=> { });
        }

        void FighterPreview_InGameModelSet(FighterPreviewInstance preview)
        {
            fighterPreview = preview;
            MysteryAnimator.SetTrigger("Open");

            // Unsubscribing stops a later model change from firing Open again.
            preview.InGameModelSet -= FighterPreview_InGameModelSet;
        }

        public void ShowFighterPreview()
        {
            characterView.ShowRealCharacter();
            // fighterPreview is null until InGameModelSet has fired. Passing false keeps the
            // preview's local pose relative to its new parent.
            fighterPreview.Preview.transform.SetParent(CharacterRoot.transform, false);
        }
    }
}
