/*
 * Base view for one reward entry in an inbox message. Subclasses set AssetPath and Amount, then
 * the base coroutine puts the item sprite on AssetImage and an "x{amount}" label on AmountText,
 * and calls onReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.MVC.Controllers;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class BaseInboxReward : Jalrivia.Shared.Base.BaseMonoBehaviour {

		public string AssetPath { get; protected set; }
		public uint Amount{ get; protected set; }
		public string BasePath{ get; protected set; }
		public Image AssetImage;
		public Text AmountText;

		/// <summary>
		/// The product argument is not read here, so an overriding subclass must set AssetPath and
		/// Amount before calling this overload.
		/// </summary>
		public virtual void Initialize(Product product, Action onReady)
		{
			StartCoroutine(LoadAsset(onReady));
		}
		public virtual void Initialize(string assetPath, uint amount, Action onReady){
			AssetPath = assetPath;
			Amount = amount;
			StartCoroutine(LoadAsset(onReady));
		}

		/// <summary>
		/// Everything up to onReady runs during StartCoroutine itself, before the first yield; an
		/// Amount of 3 shows "x3".
		/// </summary>
		protected virtual IEnumerator LoadAsset(Action onReady){
			AssetImage.sprite = ZalviDor.Common.UIResourceService.Instance.GetItemImage(AssetPath);
			AmountText.text = string.Format("x{0}", Amount);
			onReady();
			yield return null;
		}
	}
}
