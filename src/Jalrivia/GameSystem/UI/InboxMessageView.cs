/*
 * Displays one inbox message. Refresh fills in the title, the description and an "n / total"
 * counter, then a coroutine waits for readiness signals from the image step and the reward area
 * before calling the controller's finish action. For reward messages it destroys the previous
 * entries and instantiates one prefab per product class under the scroll view. Bundles expand into
 * one entry per content item. The reward container is visible only while the message is unread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.MVC.Views;
using ZalviDor.Common;
using UnityEngine;
using UnityEngine.UI;
using Product = Jalrivia.Shared.GameAPIService.StoreAPI.Product;

namespace Jalrivia.GameSystem.UI
{
	public class InboxMessageView : BaseUIView {

		[Header("Panel Components")]
		public Text Description;
		public Text Title;
		public Text MsgCount;
		public Button ClaimBtn;
		public Button NextBtn, PreviousBtn, DeleteBtn;
		public GameObject RewardAreaContainer;
		public RectTransform scrollView;

		[Header("Reward Prefabs")]
		public FighterInboxRewardView fighterReward;
		public PowerupInboxRewardView powerUpReward;
		public FragmentInboxRewardView fragmentReward;
		public CurrencyInboxRewardView currencyReward;
		public BundleInboxRewardView bundleReward;
		public WazaBundleInboxRewardView wazaReward;
		/// <summary>
		/// Entries currently shown; they are destroyed on the next reward refresh.
		/// </summary>
		private List<BaseInboxReward> rewardList;

		InboxMessageModel messageModel;
		Product product;

		public void Refresh(InboxMessageModel model, Product prod,int index, int total, Action onFinished)
		{
			messageModel = model;
			product = prod;
			Description.text = model.Definition.Description;
			Title.text = model.Definition.title;
			// index is zero-based, so index 0 of 5 reads "1 / 5".
			MsgCount.text = string.Format("{0} / {1}", index+1, total);
			StartCoroutine(AsyncLoadingProcess(onFinished));
		}

		IEnumerator AsyncLoadingProcess(Action onFinish)
		{
			// Counts readiness calls: one from LoadImage and at least one from the reward display.
			// A bundle signals once per entry and can push the count past two, which the "< 2"
			// test tolerates.
			int isReady = 0;
			StartCoroutine(LoadImage(() => {
				isReady++;
			}));
			
			DisplayRewardView(()=>{
				isReady++;
				
			});

			while(isReady <2){
				yield return null;
			}
			onFinish();
		}

		/// <summary>
		/// Signals ready immediately; no image is loaded here.
		/// </summary>
		IEnumerator LoadImage(Action isReady)
		{
			isReady();
			yield return null;
		}

		void DisplayRewardView(Action isReady){
			if (messageModel.ContentTye == InboxMessageModel.MessageContent.Reward) {
				// Entries are still built for a read message; only their container is hidden.
				RewardAreaContainer.SetActive(!messageModel.IsRead);
				refreshRewardList();
				InstantiateRewards(product, isReady);
			} else {
				RewardAreaContainer.SetActive(false);
				isReady();
			}
		}

		private void refreshRewardList()
		{
			// Clears the previous message's entries so rewards do not pile up while paging; the
			// list is then replaced with a new one.
			if(rewardList!= null){
				for (int i = 0; i < rewardList.Count; i++) {
					Destroy(rewardList[i].gameObject);
				}
				rewardList.Clear();
			}
			rewardList = new List<BaseInboxReward>();

		}

		private void InstantiateRewards(Product prod, Action onReady)
		{
			BaseInboxReward view;
			// Each single-product class gets one entry and Bundle defers to HandleBundle.
			// Unsupported classes log a warning and still signal ready, so loading can complete.
			switch (prod.ProductClass)
			{
				case Product.Class.CurrencyBundle:
					view = Instantiate(currencyReward);
					view.transform.SetParent(scrollView,false);
					view.Initialize(prod, onReady);
					rewardList.Add(view);
					break;
				case Product.Class.Fighter:
					view = Instantiate(fighterReward);
					view.transform.SetParent(scrollView,false);
					view.Initialize(prod, onReady);
					rewardList.Add(view);
					break;
				case Product.Class.Powerup:
					view = Instantiate(powerUpReward);
					view.transform.SetParent(scrollView,false);
					view.Initialize(prod, onReady);
					rewardList.Add(view);
					break;
				case Product.Class.Fragment:
					view = Instantiate(fragmentReward);
					view.transform.SetParent(scrollView,false);
					view.Initialize(prod, onReady);
					rewardList.Add(view);
					break;
				case Product.Class.Bundle:
					HandleBundle(prod, onReady);
					break;
				case Product.Class.WazaBundle:
					view = Instantiate(wazaReward);
					view.transform.SetParent(scrollView,false);
					view.Initialize(prod, onReady);
					rewardList.Add(view);
					break;
					default:
						D.Warn(string.Format("InboxMessageView, reward product class: {0}, id: {1} not supported, ", prod.ProductClass, prod.ProductId));
					onReady();
					break;
			}
		}

		private void HandleBundle(Product prod, Action onReady)
		{
			Bundle bundle = (Bundle)prod;
			for (int i = 0; i < bundle.Contents.Count; i++)
			{
				// Content items are matched by exact runtime type, so a subclass of these content
				// types matches none of the branches.
				if (bundle.Contents[i].GetType() == typeof (Bundle.ContentProduct)) {
					// It's a product
					Bundle.ContentProduct contentProduct = (Bundle.ContentProduct) bundle.Contents[i];
					// A product inside a bundle is resolved from the catalog and fed back through
					// InstantiateRewards, which recurses when that product is itself a bundle.
					InstantiateRewards(FightingService.Instance.PlayerInfo.Catalog.FindProductWithId<Product>(contentProduct.ProductId), onReady);
				}
				if (bundle.Contents[i].GetType()  == typeof(Bundle.ContentCurrency)) {
					Bundle.ContentCurrency contentCurrency = (Bundle.ContentCurrency) bundle.Contents[i];
					BundleInboxRewardView view = Instantiate(bundleReward);
					view.transform.SetParent(scrollView,false);
					// A currency item uses its upper-cased code as the image path, together with
					// its quantity.
					view.Initialize(contentCurrency.CurrencyCode.ToUpper(), contentCurrency.Quantity, onReady);
					rewardList.Add(view);
				}
				if (bundle.Contents[i].GetType() == typeof(Bundle.ContentDropTable)) {
					BundleInboxRewardView view = Instantiate(bundleReward);
					view.transform.SetParent(scrollView,false);
					// A drop table shows a fixed image path with a count of one.
					view.Initialize("dp_waza", 1, onReady);
					rewardList.Add(view);
				}
			}
		}

		
	}
}
