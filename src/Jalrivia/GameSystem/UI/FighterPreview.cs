/*
 * Displays a fighter model in the 3D UI with a dedicated preview camera. CreateFighterPreview sets
 * up a FighterPreview battle context and a fighter context whose deck holds the fighter's rarity-0
 * cards. Once the in-game model exists, FighterPreviewLoaded attaches this component, registers
 * the camera and object with the 3D UI service and binds an anchor point. OnCameraSet places the
 * preview camera around the fighter using the distance, angle and offset fields. Clicking the
 * fighter cycles the requested move through the deck's cards.
 */
using UnityEngine;
using System.Linq;
using ZalviDor.Common;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
	public class FighterPreview : BaseMonoBehaviour, IThirdDimensionUIObject
    {
        public enum MoveType
        {
            Kick,
            Punch,
            NumMoves
        }

        public enum eCameraMode
        {
            Static,
            Circling
        }

        /// <summary>
        /// Added to the rotated forward direction before scaling, so it is also multiplied by
        /// CameraDistance.
        /// </summary>
        public Vector3 CameraOffset;	//Offset of camera from the pivot point

        public ZalviDor.Common.FighterContext FighterContext { get; set; }

        public float CameraDistance = 10f;	//The physical distance from the camera to the fighter
        public float CameraAngleOffForward = 90; //How many degrees do you want the camera off to the left of the fighters forward
        int activeCard;

        public Vector3 GetCameraOffset()
        {
            return CameraOffset;
        }

        public void UpdateObject()
        {
        }

        /// <summary>
        /// The arguments are not used; the camera is repositioned from this object's own transform
        /// and fields.
        /// </summary>
        public void SetPosition(Vector3 worldPosition, Camera threeDCamera)
        {
            OnCameraSet();
        }

        public void OnCameraSet()
        {
            Vector3 BaseForward = transform.forward;
            // Rotates the fighter's forward about world up. With forward (0,0,1) and 90 degrees,
            // this gives (1,0,0).
            Vector3 CameraForward = Quaternion.AngleAxis(CameraAngleOffForward, Vector3.up) * BaseForward;
            Camera fighterPreviewCamera = CameraService.Instance.GetCamera(CameraService.eCameraType.FighterPreview);
            // With forward (1,0,0), zero offset and distance 10, the camera sits 10 units along +x
            // from the fighter.
            fighterPreviewCamera.transform.position = transform.position + (CameraForward + CameraOffset) * CameraDistance;
            // The camera faces back along the rotated forward only, so a nonzero offset shifts the
            // camera without re-aiming it at the fighter.
            fighterPreviewCamera.transform.rotation = Quaternion.LookRotation(-CameraForward, Vector3.up);
        }

        //Callback function when clicked
        public void ObjectClicked()
        {
            // An empty deck leaves the request unchanged. With 3 cards, successive clicks request
            // cards 0, 1, 2, then 0 again.
            if (FighterContext.Deck.Cards.Count > 0)
            {
                FighterContext.RequestedWaza = FighterContext.Deck.Cards [activeCard];

                activeCard = activeCard + 1;
                if (activeCard >= FighterContext.Deck.Cards.Count)
                    activeCard = 0;
            }
        }

        #region IThirdDimensionUIObject Properties and Methods

        public CameraService.eCameraType CameraType
        {
            get { return CameraService.eCameraType.FighterPreview; }
        }

        public GameObject GameObject
        {
            // Unity's overloaded null check makes a destroyed component return null instead of
            // throwing.
            get { return (this != null) ? gameObject : null; }
        }

		public ThirdDimensionUIAnchorPoint AnchorPoint { get; set; }

        #endregion

        protected override void OnDestroy()
        {
            base.OnDestroy();
            //Stop any tweens LeanTween is running on the fighter preview
            LeanTween.cancel(gameObject);
        }

        /// <summary>
        /// Replaces the binding service's context with a fresh preview battle context. Only cards
        /// of rarity 0 whose FighterId equals the fighter's RarityOneFighterId go into the deck.
        /// </summary>
        public static ZalviDor.Common.FighterContext CreateFighterPreview(FighterInfo fighterInfo)
        {
            var bc = new ZalviDor.Common.BattleContext { BattleType = ZalviDor.Common.BattleContext.FightType.FighterPreview };
            BindingService.Instance.Context = bc;
            bc.Reset();

            var cardInfos = new System.Collections.Generic.List<CardInfo>();
            var gameData = GameDataStore.Instance;
            var cardDefinition = gameData.CardMap.Values.Where(c => c.Rarity == 0 && c.FighterId == fighterInfo.RarityOneFighterId);
            foreach (var c in cardDefinition)
            {
                var cardInfo = new CardInfo(c);
                cardInfos.Add(cardInfo);
            }

            var deckInfo = new DeckInfo
            {
                Cards = cardInfos,
                FighterName = fighterInfo.FighterDefinition.Name
            };
            // FighterInstanceId is set only for an owned fighter; otherwise it stays unset.
            if (fighterInfo.FighterInventoryItem != null)
            {
                deckInfo.FighterInstanceId = fighterInfo.FighterInventoryItem.InstanceId;
            }

            var fightingContext = new ZalviDor.Common.FighterContext
            {
                Fighter = fighterInfo,
                Deck = deckInfo,
                DisplayFighter = false
            };

            // The fighter context is initialized before it is added to the battle context's
            // fighter list.
            fightingContext.Initialize();
            bc.Fighters.Add(fightingContext);

            return fightingContext;
        }

        public static FighterPreview FighterPreviewLoaded(ZalviDor.Common.FighterContext fighterContext, ThirdDimensionUIAnchorPoint anchorPoint)
        {
            // Needs InGameFighter to be loaded already, since the component is added to that
            // object.
            var fighterPreview = fighterContext.InGameFighter.AddComponent<FighterPreview>();
            fighterPreview.FighterContext = fighterContext;
            CameraService.Instance.RegisterCamera(CameraService.eCameraType.FighterPreview, ThirdDimensionUIService.Instance.ThirdDimensionCamera);
            ThirdDimensionUIService.Instance.RegisterObject(fighterPreview);
            ThirdDimensionUIService.Instance.AssignAnchorPoint(fighterPreview, anchorPoint);
            // The anchor is assigned even when it is null, but it is faded in only when present.
            if (anchorPoint != null)
            {
                anchorPoint.FadeIn();
            }
            return fighterPreview;
        }

        public void SetCameraParameters(float cameraDistance, float cameraAngle, Vector3 cameraOffset, eCameraMode aCameraMode)
        {
            CameraDistance = cameraDistance;
            CameraAngleOffForward = cameraAngle;
            CameraOffset = cameraOffset;
            OnCameraSet();
        }
    }
}
