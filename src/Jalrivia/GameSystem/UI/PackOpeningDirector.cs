/*
 * Directs one pack opening in the 3D scene. Initialize stores the owning controller, the
 * completion callback and the reward. StartOpenFlow picks and spawns the pack prefab, preprocesses
 * the rewards, raises Active and starts the state machine. The public flags are the only way the
 * shown steps report progress: intro done, tap, opening done, fake rewards done, item shown, next
 * item, duplicate to resolve, duplicate resolved, and finish. All of them are cleared together by
 * ResetState at the start of each run. The step methods are StartIntro, TapToOpen,
 * SpawnFakeRewards, DisplayRewardItem, ResolveDuplicate and FinishFlow. FinishFlow hands the
 * preprocessed reward list to the completion callback.
 */
using UnityEngine;
using System.Collections;
using Jalrivia.Shared.Base;
using System;
using System.Collections.Generic;
using NodeCanvas.StateMachines;
using ZalviDor.Common;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using UnityEngine.Events;
using Flux;

namespace Jalrivia.GameSystem.UI 
{
    public class PackOpeningDirector : BaseMonoBehaviour
    {
        /// <summary>
        /// Active is raised when preprocessing ends, and Complete is raised by OnSequenceFinished.
        /// </summary>
        public enum DirectorState
        {
            LoadingPack,
            Active,
            Complete
        }

        // events
        public bool OnStartPackOpening { get; set; }
        /// <summary>
        /// Each flag is set true by one step and cleared only by ResetState. OnStartPackOpening is
        /// also cleared by Shutdown.
        /// </summary>
        public bool OnFinishedIntro { get; set; }
        public bool OnTapToOpen { get; set; }
        public bool OnFinishedPackOpening { get; set; }
        public bool OnFinishFakeRewardDisplay { get; set; }
        public bool OnRewardItemDisplayed { get; set; }
        public bool OnDisplayNextItem { get; set; }
        public bool OnResolveDuplicate { get; set; }
        public bool OnFinishedResolvingDuplicate { get; set; }
        public bool OnFinishFlow { get; set; }
        public bool OnSkipFlow { get; set; }

        public Action<DirectorState> StateChanged;
        public FSMOwner StateMachine;
        public Transform CameraRoot;
        public Transform PackRoot;
        public PackRewardController RewardDisplayController;
        /// <summary>
        /// A fresh instance is made on each StartOpenFlow, so the reward lists never carry over
        /// between packs.
        /// </summary>
        public PackOpeningPreProcesser PackProcesser { get; private set; }
        public Camera ThreeDCamera;
        public Animator CameraAnimator;
        public ParticleSystem AppearVFX;
        /// <summary>
        /// Indexed by HighestRarity, so each rarity value needs an entry. A highest rarity of 3,
        /// for example, needs at least four elements.
        /// </summary>
        public ParticleSystem[] IdleVFX;
        public ParticleSystem[] IdleHoldVFX;

        [HideInInspector]
        public RewardInfo _RewardInfo;

        private PackOpenSequenceController openSequenceInstance;
        private Action<List<IRewardSummary>> onCompleteAction;
        private PackOpeningController Panel;
        private FighterInfo DisplayCharacterInfo;
        private string PackOpeningSceneName = "PackOpeningScene";
        /// <summary>
        /// Resources folder prefix that is joined to a catalog prefab name.
        /// </summary>
        private static string BundlePrefabPath = "Prefabs/Rewards/";

        /// <summary>
        /// Resets the director to its parent's origin, with no rotation.
        /// </summary>
        public void SetPosition()
        {
            transform.localRotation = Quaternion.identity;
            transform.localPosition = Vector3.zero;
        }

        public void Initialize(PackOpeningController panel, Action<List<IRewardSummary>> onComplete, RewardInfo info)
        {
            Panel = panel;
            _RewardInfo = info;
            this.onCompleteAction = onComplete;
        }

        /// <summary>
        /// Prefab choice: when ProductId is set, the catalog entry's PrefabName is used, giving
        /// "Prefabs/Rewards/" followed by that name. Otherwise the first bundle's path is used. If
        /// ProductId is set but has no catalog entry, the bundles are not consulted and the default
        /// path is used.
        /// </summary>
        public void StartOpenFlow()
        {
            string prefabPath = null;
            AudioService.Instance.PlayMusic("shop");
            if (_RewardInfo.ProductId != null)
            {
                CatalogMetadataDefinition meta;
                var foundMeta = GameDataStore.Instance.CatalogMetaMap.TryGetValue(_RewardInfo.ProductId, out meta);
                if (foundMeta)
                {
                    prefabPath = string.Format("{0}{1}", BundlePrefabPath, meta.PrefabName);
                }
            }
            else if (_RewardInfo.Bundles.Count > 0)
            {
                prefabPath = _RewardInfo.Bundles[0].GetFullPrefabPath();
            }

            if (string.IsNullOrEmpty(prefabPath))
            {
                Debug.LogWarning("bundleinfo prefab path is null, displaying default");
                prefabPath = BundleInfo.DefaultPath();
            }

            // Flags from a previous run are cleared before the new one starts, so leftover true
            // values cannot trigger steps early.
            ResetState();
            AppearVFX.Play(true);
            // The preprocessor must exist before SpawnPrefab, which initializes it.
            PackProcesser = new PackOpeningPreProcesser();
            SpawnPrefab(prefabPath);
            Panel.View.ShowCallToActionTextText("TAP TO OPEN");
        }

        private void SpawnPrefab(string path)
        {
            var prefab = Resources.Load<GameObject>(path);
            var instance = Instantiate<GameObject>(prefab, PackRoot, false);
            openSequenceInstance = instance.GetComponent<PackOpenSequenceController>();
            // Initalize processes the rewards synchronously and calls back at its end. Active, the
            // state machine start and OnStartPackOpening therefore all happen before SpawnPrefab
            // returns, ahead of the "TAP TO OPEN" text.
            PackProcesser.Initalize(_RewardInfo, () => 
            {
                StateChanged(DirectorState.Active);
                StateMachine.StartBehaviour();
                OnStartPackOpening = true;
            });
        }

        /// <summary>
        /// Callback mapping: a tap on the pack sets OnFinishedIntro and hides the subviews; the
        /// idle-to-post handover sets OnTapToOpen; the end of the post sequence sets
        /// OnFinishedPackOpening. The last two arguments are forwarded to the VFX and camera hooks.
        /// </summary>
        public void StartIntro()
        {
            IdleVFX[PackProcesser.HighestRarity].Play();
            openSequenceInstance.StartSequence(() =>
            {
                OnFinishedIntro = true;
                Panel.View.HideSubViews();
            }, () =>
            {
                OnTapToOpen = true;
            },
            ()=> 
            {
                OnFinishedPackOpening = true;
            },
            PlayPreOpenVFX,
            PlayOpenVFX);
        }

        /// <summary>
        /// OpenPack only sets a flag, so the post sequence waits until the current idle pass ends.
        /// </summary>
        public void TapToOpen()
        {
            AudioService.Instance.PlaySystemSE("chest_open");
            IdleHoldVFX[PackProcesser.HighestRarity].Play();
            openSequenceInstance.OpenPack();
        }

        /// <summary>
        /// DestroyImmediate removes the pack object within this call, after its sequence listeners
        /// have been detached.
        /// </summary>
        public void CleanUpPack()
        {
            openSequenceInstance.Shutdown();
            DestroyImmediate(openSequenceInstance.gameObject);
        }

        /// <summary>
        /// The idle effects are stopped at the same rarity index that started them.
        /// OnFinishFakeRewardDisplay is set by the coroutine after a fixed 2 seconds.
        /// </summary>
        public void SpawnFakeRewards()
        {
            IdleHoldVFX[PackProcesser.HighestRarity].Stop();
            IdleVFX[PackProcesser.HighestRarity].Stop();
            IdleVFX[PackProcesser.HighestRarity].gameObject.SetActive(false);
            IdleVFX[PackProcesser.HighestRarity].gameObject.SetActive(true);
            RewardDisplayController.Initialize(PackProcesser, ResolveInput);
            StartCoroutine(PlayFakeRewardParticles());
        }

        public void DisplayRewardItem()
        {
            Panel.View.ShowRewardInfoSubView();
            AudioService.Instance.PlaySystemSE("chest_win");
            CameraAnimator.SetTrigger("PanDown");
            // ShowNextItem returning false means there is no item left to show, so the flow
            // finishes at once. Otherwise its callback sets OnRewardItemDisplayed, and the item
            // info is shown through the controller.
            if (!RewardDisplayController.ShowNextItem(Panel.ShowItemInfoSubpanel, () =>
            {
                OnRewardItemDisplayed = true;
            }))
            {
                OnFinishFlow = true;
            }
        }

        public void ResolveInputState()
        {
            
        }

        /// <summary>
        /// Input handler given to the display controller. If any current item has outcomes among
        /// the rewards, duplicate resolution comes first. Otherwise the remaining count decides
        /// between the next item and finishing.
        /// </summary>
        private void ResolveInput(PackRewardItemView caller)
        {
            Panel.View.HideItemInfoSubPanel();
            for (int index = 0; index < RewardDisplayController.CurrentItemInstances.Count; index++)
            {
                var outcomes = PackProcesser.GetOutcomes(RewardDisplayController.CurrentItemInstances[index].ItemInfo as IExchangeable);
                if (outcomes.Count > 0)
                {
                    OnResolveDuplicate = true;
                    return;
                }
            }
            
            if (RewardDisplayController.ItemsLeft <= 0)
            {
                OnFinishFlow = true;
            }
            else
            {
                OnDisplayNextItem = true;
            }
        }

        /// <summary>
        /// Collects the outcomes of every current item into one list and shows them as the next set
        /// of items.
        /// </summary>
        public void ResolveDuplicate()
        {
            var allOutcomes = new List<IExchangeable>();
            for (int index = 0; index < RewardDisplayController.CurrentItemInstances.Count; index++)
            {
                allOutcomes.AddRange(PackProcesser.GetOutcomes(RewardDisplayController.CurrentItemInstances[index].ItemInfo as IExchangeable));
            }
            RewardDisplayController.ShowItems(allOutcomes, Panel.ShowItemInfoSubpanel, () =>
            {
                OnFinishedResolvingDuplicate = true;
            });
        }

        /// <summary>
        /// The camera is unregistered and moved back under CameraRoot before the items are
        /// destroyed. The completion callback is cleared after use, so a second FinishFlow does not
        /// show the summary again.
        /// </summary>
        public void FinishFlow()
        {
            if (ThreeDCamera != null && CameraService.Instance != null)
            {
                CameraService.Instance.UnregisterCamera(CameraService.eCameraType.Reward, ThreeDCamera);
                ThreeDCamera.transform.SetParent(CameraRoot);
            }
            RewardDisplayController.DestoryCurrentItems();
            
            if (onCompleteAction != null)
            {
                onCompleteAction(PackProcesser.RewardItems);
                onCompleteAction = null;
            }
        }

        /// <summary>
        /// Only sets the finish flag. The controller wires this to the Collect All button.
        /// </summary>
        public void SkipFlow()
        {
            OnFinishFlow = true;
        }

        /// <summary>
        /// Destroys everything spawned under PackRoot. The controller calls this before each
        /// opening and when the opening completes.
        /// </summary>
        public void Shutdown()
        {
            OnStartPackOpening = false;
            PackRoot.DestroyChildren();
            this.RewardDisplayController.Shutdown();
        }

        public void OnStateEnter(IState state)
        {
            
        }

        public void OnStateExit(IState state)
        {
            
        }
		
		/// <summary>
		/// Raises Complete and then unsubscribes, so each subscription fires once.
		/// </summary>
		private void OnSequenceFinished(FSequence caller)
		{
			StateChanged(DirectorState.Complete);
			caller.OnFinishedCallback.RemoveListener(OnSequenceFinished);
		}

        public void PlayPreOpenVFX()
        {
            // Same rarity indexing as the idle effects, on the display controller's arrays.
            RewardDisplayController.OpenVFX[PackProcesser.HighestRarity].Play();
        }

        public void PlayOpenVFX()
        {
            CameraAnimator.SetTrigger("PanUp");
            RewardDisplayController.FakeRewardBeamVFX[PackProcesser.HighestRarity].Play();
            RewardDisplayController.FakeRewardStarVFX[PackProcesser.HighestRarity].Play();
            AudioService.Instance.PlaySystemSE("chest_light");
        }

        private void ResetState()
        {
            OnStartPackOpening = false;
            OnFinishedIntro = false;
            OnTapToOpen = false;
            OnFinishedPackOpening = false;
            OnFinishFakeRewardDisplay = false;
            OnRewardItemDisplayed = false;
            OnDisplayNextItem = false;
            OnResolveDuplicate = false;
            OnFinishedResolvingDuplicate = false;
            OnFinishFlow = false;
            OnSkipFlow = false;
        }

        /// <summary>
        /// Fixed 2-second wait before the fake reward display counts as finished.
        /// </summary>
        private IEnumerator PlayFakeRewardParticles()
        {
            yield return new WaitForSeconds(2);
            OnFinishFakeRewardDisplay = true;
        }
    }
}
