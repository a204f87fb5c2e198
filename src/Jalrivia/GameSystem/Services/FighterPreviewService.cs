/*
 * Manages the 3D fighter previews shown in menus and keeps at most one preview model loaded by
 * destroying old ones before building a new one. Asking again for a fighter that already has a
 * preview reuses that instance and only updates its camera settings. Destroying previews may
 * unload the fighter preview scene without blocking. A CreatePreview call made during that time is
 * stored and run when the unload ends. Each new preview's context raises FighterSet once its
 * fighter is ready; the handler finds the matching instance and passes the event on.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using ZalviDor.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalrivia.GameSystem.Services
{
    public class FighterPreviewService : BaseMonoBehaviour
    {
        private static FighterPreviewService instance;
        /// <summary>
        /// The flag and the deferred callback work together: while the flag is true, CreatePreview
        /// stores itself here in one slot, so a second call made during the same unload replaces
        /// the first.
        /// </summary>
        private bool isUnloading = false;
        private Action isUnloadingFinishedCallback = null;

        /// <summary>
        /// Previews this service owns; it is emptied on every DestroyAllPreviews.
        /// </summary>
        private List<FighterPreviewInstance> previews = new List<FighterPreviewInstance>();

        /// <summary>
        /// Resolved from the ServiceLocator on first access and then cached.
        /// </summary>
        public static FighterPreviewService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<FighterPreviewService>();
                }

                return instance;
            }
        }

        /// <summary>
        /// Fighter preview that is currently active.
        /// </summary>
        public FighterPreviewInstance ActivePreview
        {
            get;
            set;
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// Create a new preview and feed result to callback
        /// The camera will not automatically activate as it needs to be part
        /// of an ordered collection of camera previews setting the anchor
        /// </summary>
        /// <param name="anchor"></param>
        public void CreatePreview(FighterInfo fighter, ThirdDimensionUIAnchorPoint anchor, float distanceFromCamera, float angleOffForward, Vector3 cameraOffset, Action<FighterPreviewInstance> onSuccess, FighterPreview.eCameraMode aCameraMode = FighterPreview.eCameraMode.Static)
        {
            // The request is stored, and onSuccess will run only after the pending unload
            // finishes.
            if (this.isUnloading)
            {
                this.isUnloadingFinishedCallback = () =>
                {
                    this.CreatePreview(fighter, anchor, distanceFromCamera, angleOffForward, cameraOffset, onSuccess, aCameraMode);
                };
            }
            else
            {
                int previewCount = this.previews.Count;
                FighterPreviewInstance fighterPreviewInstance = null;
                // Matches by fighter definition id and has no break, so if several previews share
                // an id the last one wins.
                for (int i = 0; i < previewCount; i++)
                {
                    if (this.previews[i].Context.Fighter.FighterDefinition.Id == fighter.FighterDefinition.Id)
                    {
                        fighterPreviewInstance = this.previews[i];
                    }
                }

                // The reused preview gets the new camera settings but is not activated;
                // ActivatePreview must be called for that.
                if (fighterPreviewInstance != null)
                {
                    fighterPreviewInstance.Anchor = anchor;
                    fighterPreviewInstance.DistanceFromCamera = distanceFromCamera;
                    fighterPreviewInstance.CameraAngleOffForward = angleOffForward;
                    fighterPreviewInstance.CameraOffset = cameraOffset;
                    fighterPreviewInstance.CameraMode = aCameraMode;

                    onSuccess(fighterPreviewInstance);
                }
                else
                {
                    //Delete previous Preview and nullify the model so new model doesn't get messed up.
                    DestroyAllPreviews(() =>
                    {
                        // The handler is attached before the instance is added to the list, and it
                        // finds the instance by context reference when FighterSet fires.
                        FighterContext fighterContext = FighterPreview.CreateFighterPreview(fighter);
                        fighterContext.FighterSet += this.PreviewInstance_FighterSet;

                        FighterPreviewInstance newPreviewInstance = new FighterPreviewInstance()
                        {
                            Context = fighterContext,
                            Anchor = anchor,
                            DistanceFromCamera = distanceFromCamera,
                            CameraAngleOffForward = angleOffForward,
                            CameraOffset = cameraOffset,
                            CameraMode = aCameraMode
                        };

                        // Added before the fight scene load, so the FighterSet handler can find
                        // the instance however soon the event fires.
                        this.previews.Add(newPreviewInstance);
                        //If the service wasn't already instantiated and loaded up a bunch of the battle assets
                        BindingService.Instance.LoadFightScene(false, false);

                        // onSuccess gets the instance before its fighter may be ready;
                        // ActivatePreview does nothing until InGameFighter is set.
                        onSuccess(newPreviewInstance);
                    });
                }
            }
        }

        /// <summary>
        /// Activates a preview's camera, attaching it to an anchor-object if one is supplied
        /// and deactivating all other cameras. 
        /// </summary>
        /// <param name="previewInstance"></param>
        public void ActivatePreview(FighterPreviewInstance previewInstance)
        {
            // If the fighter model is not ready, the call is ignored and ActivePreview keeps its
            // old value.
            if (previewInstance.Context != null && previewInstance.Context.InGameFighter != null)
            {
                previewInstance.SetCameraParameters();
                previewInstance.Preview.OnCameraSet();

                // Tells the 3D UI service about the preview's anchor, which may be null, as with
                // the initial preview.
                ThirdDimensionUIService.Instance.OnAnchorUpdated(previewInstance.Anchor);

                this.ActivePreview = previewInstance;
            }
        }

        /// <summary>
        /// Sets isUnloading before tearing down, so CreatePreview calls made during the async scene
        /// unload are deferred. The deferred callback always runs before onComplete. The list is
        /// empty by then, so a deferred CreatePreview takes the new-preview path.
        /// </summary>
        public void DestroyAllPreviews(Action onComplete)
        {
            int count = this.previews.Count;
            this.isUnloading = true;

            for (int i = 0; i < count; i++)
            {
                this.previews[i].DestroyPreview();
            }

            this.previews.Clear();
            this.ActivePreview = null;

            // The fight scene is unloaded only if it is currently loaded as a fighter preview;
            // other battle types are left alone.
            if (BindingService.HasInstance && BindingService.Instance.Context != null && BindingService.Instance.Context.BattleType == BattleContext.FightType.FighterPreview)
            {
                BindingService.Instance.UnloadFightScene(false, false, () =>
                {
                    this.isUnloading = false;

                    if (this.isUnloadingFinishedCallback != null)
                    {
                        // The callback is copied and the field cleared before invoking it, so a
                        // callback that stores a new deferred request is not wiped out.
                        Action deferredCallback = this.isUnloadingFinishedCallback;
                        this.isUnloadingFinishedCallback = null;
                        deferredCallback();
                    }

                    onComplete();
                });
            }
            else
            {
                // No scene to unload: the same steps run at once.
                this.isUnloading = false;

                if (this.isUnloadingFinishedCallback != null)
                {
                    Action deferredCallback = this.isUnloadingFinishedCallback;
                    this.isUnloadingFinishedCallback = null;
                    deferredCallback();
                }

                onComplete();
            }            
        }

        /// <summary>
        /// After all previews are destroyed, a random fighter definition from the data store is
        /// wrapped as a display fighter and previewed with no anchor, 3 units from the camera, a 90
        /// degree angle and an upward camera offset; the result is ignored.
        /// </summary>
        public void LoadInitialPreview()
        {
            this.DestroyAllPreviews(() =>
            {
                //Load a random char to preserve the player's main team before switching teams, otherwise it'll load into a random char's locker room.
                var randomFighterDefinition = RandomService.Instance.RandomValue(GameDataStore.Instance.FighterMap.Values.ToList());
                FighterInfo randomFighterInfo = new FighterInfo(randomFighterDefinition, FighterInfo.AgentTypes.Display);

                CreatePreview(randomFighterInfo, null, 3f, 90f, Vector3.up, (FighterPreviewInstance preview) =>
                {
                }, FighterPreview.eCameraMode.Static);
            });
        }

        /// <summary>
        /// Meant to be called when leaving scenes to prevent the next loaded 
        /// scene from having isUnloading set to true
        /// </summary>
        public void ClearCallbacks()
        {
            // Only the deferred request is dropped; isUnloading is left as it is.
            this.isUnloadingFinishedCallback = null;
        }

        /// <summary>
        /// Runs when a preview context reports its fighter is set, and finds the matching instance
        /// by reference.
        /// </summary>
        private void PreviewInstance_FighterSet(FighterContext fighter)
        {
            FighterPreviewInstance previewInstance = null;
            for (int i = 0; i < this.previews.Count; i++)
            {
                if (this.previews[i].Context == fighter)
                {
                    previewInstance = this.previews[i];
                    break;
                }
            }

            if (previewInstance == null)
            {
                D.Error(string.Format("Error finding preview instance for fighter context {0}", fighter.Fighter.FighterDefinition.Name));
            }
            else
            {
                // The handler is detached only when a match is found, so it fires once for each
                // matched context and then passes the event to the instance.
                fighter.FighterSet -= this.PreviewInstance_FighterSet;
                previewInstance.FighterSet(fighter);
            }
        }
    }
}
