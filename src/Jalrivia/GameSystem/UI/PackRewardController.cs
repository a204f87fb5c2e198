/*
 * Spawns and animates the rewards of an opened pack. Initialize must run first: it copies the
 * processor's initial items into a queue and creates the instance list. ShowNextItem pops the
 * front item and passes it to ShowItems. ShowItems destroys the previous views, creates one prefab
 * per item based on the item's runtime type, parents the views under DisplayRoot and restarts the
 * display coroutine. That coroutine starts the falling effects, spreads the items left and right
 * of centre, waits DisplayTime, then lands every item and invokes the finished callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.Definitions;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class PackRewardController : BaseMonoBehaviour
    {
        public Transform DisplayRoot;
        public Transform SkyRoot;
        public ParticleSystem[] FakeRewardBeamVFX;
        public ParticleSystem[] FakeRewardStarVFX;
        public ParticleSystem[] OpenVFX;

        public float DisplayTime = 0.5f;
        public float DisplayTimeRandMax = 0.1f;
        public float DisplaySpacing = 2f;
        
        public PackRewardConsumableItemView ConsumablePrefab;
        public PackRewardCardItemView CardPrefab;
        public PackRewardCharacterFragmentItemView FragmentPrefab;
        public PackRewardCharacterItemView CharacterPrefab;
        public PackRewardContainerItemView ContainerPrefab;
        public PackRewardCurrencyItemView CurrencyPrefab;
        public PackRewardKeyContainerItemView KeyPrefab;

        /// <summary>
        /// Counts only queued items not yet shown; calling ShowItems with an explicit list does not
        /// change it.
        /// </summary>
        public int ItemsLeft { get { return Items.Count; } }

        List<IExchangeable> Items;
        /// <summary>
        /// Given to every view as its click action; each view clears its own copy after the first
        /// click.
        /// </summary>
        Action<PackRewardItemView> InputResolutionCallback;
        PackOpeningPreProcesser PackProcesser;

        [HideInInspector]
        public List<PackRewardItemView> CurrentItemInstances;
        private IEnumerator DisplayItemCoroutine;

        public void Initialize(PackOpeningPreProcesser packProcesser, Action<PackRewardItemView> inputResolutionCallback)
        {
            Items = new List<IExchangeable>();
            Items.AddRange(packProcesser.InitialItems);
            InputResolutionCallback = inputResolutionCallback;
            PackProcesser = packProcesser;
            CurrentItemInstances = new List<PackRewardItemView>();
        }

        public bool ShowNextItem(Action<IRewardDisplay, bool, bool> onShouldDisplayItemInfo, Action finishedCallback)
        {
            // With an empty queue it returns false and leaves the current views in place.
            if (Items.Count <= 0)
            {
                return false;
            }

            IExchangeable item = Items[0];
            Items.RemoveAt(0);

            List<IExchangeable> items = new List<IExchangeable>();
            items.Add(item);

            return ShowItems(items, onShouldDisplayItemInfo, finishedCallback);
        }

        public bool ShowItems(List<IExchangeable> items, Action<IRewardDisplay, bool, bool> onShouldDisplayItemInfo, Action finishedCallback)
        {
            // destroy old items
            if (CurrentItemInstances.Count > 0)
            {
                // Each old view plays its own destroy delay before it disappears, but the tracking
                // list is emptied at once.
                DestoryCurrentItems();
            }

            // spawn new ones
            for (int i = 0; i < items.Count; i++)
            {
                PackRewardItemView itemView = null; 

                // The type checks run in order and the first match wins, so a type derived from an
                // earlier-listed type takes that earlier branch.
                if (items[i] is ConsumableInfo)
                {
                    itemView = CreateItem(items[i] as ConsumableInfo, ConsumablePrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is CardInfo)
                {
                    itemView = CreateItem(items[i] as CardInfo, CardPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is FighterFragmentInfo)
                {
                    FighterFragmentInfo fragmentInfo = items[i] as FighterFragmentInfo;
                    itemView = CreateItem(fragmentInfo, FragmentPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is FighterInfo)
                {
                    FighterInfo fighterInfo = items[i] as FighterInfo;
                    itemView = CreateItem(fighterInfo, CharacterPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is ContainerInfo)
                {
                    itemView = CreateItem(items[i] as ContainerInfo, ContainerPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is CurrencyBundleInfo)
                {
                    itemView = CreateItem(items[i] as CurrencyBundleInfo, CurrencyPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is KeyContainerInfo)
                {
                    itemView = CreateItem(items[i] as KeyContainerInfo, KeyPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }
                else if (items[i] is ContainerBundleInfo)
                {
                    // ContainerBundleInfo is also shown with the key prefab.
                    itemView = CreateItem(items[i] as ContainerBundleInfo, KeyPrefab, InputResolutionCallback, onShouldDisplayItemInfo);
                }

                if (itemView == null)
                {
                    // An unrecognised type stops the loop and returns false; views already created
                    // stay parented and tracked but never get the falling or landing calls.
                    return false;
                }

                itemView.transform.SetParent(DisplayRoot.transform, false);
            }

            if(DisplayItemCoroutine != null)
            {
                // Stopping the previous run keeps it from landing the new views early, since it
                // walks the same instance list, and from firing its own callback.
                StopCoroutine(DisplayItemCoroutine);
            }

            DisplayItemCoroutine = DisplayItemLogic(finishedCallback);
            StartCoroutine(DisplayItemCoroutine);
            
            return true;
        }

        private PackRewardItemView CreateItem(System.Object itemInfo, PackRewardItemView prefab, Action<PackRewardItemView> onClick, Action<IRewardDisplay, bool, bool> onShouldDisplayItemInfo)
        {
            PackRewardItemView view = GameObject.Instantiate(prefab);
            view.ItemInfo = itemInfo;
            // A view counts as a duplicate when the processor reports any outcome for its item.
            // ItemInfo and IsDuplicate are set before Initialize because the subclasses read them
            // there.
            view.IsDuplicate = PackProcesser.GetOutcomes(itemInfo as IExchangeable).Count > 0;
            view.Initialize();
            // The coroutine later replaces this with a local offset under DisplayRoot.
            view.transform.position = SkyRoot.position;
            view.OnClickAction = onClick;
            view.OnShouldDisplayItemInfo = onShouldDisplayItemInfo;

            CurrentItemInstances.Add(view);
            return view;
        }

        public void Shutdown()
        {
            // Clears DisplayRoot's children through the DestroyChildren extension, without each
            // view's destroy effects; CurrentItemInstances is not emptied here.
            DisplayRoot.DestroyChildren();
        }

        IEnumerator DisplayItemLogic(Action finishedCalback)
        {
            for(int i = 0; i < CurrentItemInstances.Count; i++)
            {
                CurrentItemInstances[i].OnItemStartFalling();
                // Alternates sides outward from the centre: with a spacing of 2, items 0 to 4 get
                // x offsets of 0, +2, -2, +4 and -4.
                CurrentItemInstances[i].transform.localPosition = Mathf.Sign(i % 2 - 0.5f) * new Vector3(Mathf.Ceil(i * 0.5f) * DisplaySpacing, 0f, 0f);
            }

            // A single fixed wait, so all the items land together.
            yield return new WaitForSeconds(DisplayTime);
                
            for(int i = 0; i < CurrentItemInstances.Count; i++)
            {
                CurrentItemInstances[i].OnItemLanded();
            }

            if (finishedCalback != null)
            {
                finishedCalback();
            }
        }

        public void DestoryCurrentItems()
        {
            for (int i = 0; i < CurrentItemInstances.Count; i++)
            {
                // With no callback, each view just destroys itself after its effect delay.
                CurrentItemInstances[i].DestoryItem(null);
            }

            CurrentItemInstances.Clear();
        }
    }
}
