/*
 * Base class for a single pack reward item. It handles the fall, land, click and destroy steps
 * shared by every item type. PackRewardController sets ItemInfo and IsDuplicate, calls Initialize,
 * then OnItemStartFalling and later OnItemLanded. Subclasses fill their UI in Initialize and set
 * RarityValue, which indexes the falling and landing particle arrays. The collider stays disabled
 * until landing, so OnMouseUpAsButton, and with it OnClick, only fires after the item has landed.
 */
using System;
using System.Collections;
using UnityEngine;

using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Base;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardItemView : BaseMonoBehaviour
    {
        public GameObject ItemCountContainer;
        public Text ItemName, ItemCount;
        public Image ItemImage;

        public GameObject ThreeDRoot;

        public Action<PackRewardItemView> OnClickAction;
        public Action<IRewardDisplay, bool, bool> OnShouldDisplayItemInfo;

        public ParticleSystem[] FallingParticles;
        public ParticleSystem[] LandingParticles;
        public ParticleSystem DestroyParticles;
        public ParticleSystem DuplicateRevealVFX;
        public ParticleSystem DuplicateIdleVFX;
        public ParticleSystem DuplicateClickVFX;

        private object _ItemInfo;
        public object ItemInfo
        {
            get { return _ItemInfo; }
            set
            {
                // Every assignment calls OnInfoSet, a hook subclasses may override; the base
                // version does nothing.
                _ItemInfo = value;
                OnInfoSet();
            }
        }

        public bool IsDuplicate { get; set; }
        public Collider boxCollider { get; private set; }

        protected int RarityValue;

        public float DestoryDelay = 0.25f;

        protected virtual void OnInfoSet()
        {

        }

        public virtual void Initialize()
        {
            boxCollider = this.GetComponent<Collider>();
            boxCollider.enabled = false;
        }

        void OnMouseUpAsButton()
        {
            OnClick();
        }

        public virtual void OnClick()
        {

            if (OnClickAction != null)
            {
                OnClickAction(this);
                // Cleared after use, so each assigned action receives this view at most once.
                OnClickAction = null;
            }
        }

        public virtual void OnItemStartFalling()
        {
            FallingParticles[RarityValue].Play(true);

            ThreeDRoot.gameObject.SetActiveSafe(false);
        }

        public virtual void OnItemLanded()
        {
            // A missing landing effect only logs a warning, but both particle arrays still need an
            // entry at RarityValue, or indexing throws.
            if (LandingParticles[RarityValue] != null)
            {
                LandingParticles[RarityValue].Play(true);
            }
            else
            {
                D.Warn("MISSING LANDING PARTICLES FOR " + this.name + " rarity " + RarityValue);
            }

            boxCollider.enabled = true;
            FallingParticles[RarityValue].Stop(true);

            ThreeDRoot.gameObject.SetActiveSafe(true);

            if (IsDuplicate)
            {
                // Duplicates require DuplicateIdleVFX; the reveal effect is optional.
                DuplicateIdleVFX.Play(true);

                if (DuplicateRevealVFX != null)
                {
                    DuplicateRevealVFX.Play(true);
                }
            }
        }

        public virtual void DestoryItem(Action onFinishedCallback)
        {
            if (IsDuplicate)
            {
                DuplicateIdleVFX.Stop(true);
                DuplicateClickVFX.Play(true);
            }

            StartCoroutine(DestroyCoroutine(onFinishedCallback));        
        }

        IEnumerator DestroyCoroutine(Action onFinishedCallback)
        {
            ThreeDRoot.SetActiveSafe(false);
            // The wait uses the configured duration of DestroyParticles, not DestoryDelay.
            yield return new WaitForSeconds(DestroyParticles.main.duration);

            if (onFinishedCallback != null)
            {
                onFinishedCallback();
            }
            
            // The callback runs first, while the object still exists; the object is then destroyed
            // immediately.
            GameObject.DestroyImmediate(this.gameObject);
        }
    }
}
