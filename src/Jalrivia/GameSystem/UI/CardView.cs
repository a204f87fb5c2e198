/*
 * Card item view that reads its CardInfo from the inherited GridObject. Each display field may be
 * left unassigned and is then skipped, while every assigned one is shown and filled from the
 * card's definition.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	/// InventoryItemViewを拡張した、カード用Item（CardGridの子オブジェクト・SkillViewの子供ではない）です。
	/// Initialize()をしてからItemName（名前）, ItemImage（カードデザイン）, CoolDownUnits（クールタイム）, Damage（威力）、CategoryImage、Background、RarityStars（星）を更新します。
	/// CardGridのInitialize（）内で呼ばれます。
	/// </summary>
	public class CardView : InventoryItemView
	{
		[SerializeField]
		public Text CoolDownUnits = null;
		[SerializeField]
		public Text Damage = null;
		[SerializeField]
		public Image CategoryImage = null;
		[SerializeField]
		public Image Background = null;
		[SerializeField]
		public Image Border = null;
		[SerializeField]
		public CharacterRarityWidget RarityStars = null;
		
		public CardInfo CardInfo
		{
			get { return GridObject as CardInfo; }
		}
		
		public FighterInfo FighterInfo { get; set; }
		
		public override void Initialize ()
		{	
			base.Initialize ();

			// 禁止電光掲示板（SkillViewのことなので、"CardDetail" ）の場合はスロットに空きを作成する
			if (CardInfo == null)
			{
				// All children are hidden and nothing below runs, so earlier card content in this
				// view stays hidden rather than being refilled.
				foreach (Transform child in transform)
				{
					child.gameObject.SetActiveSafe(false);
				}
				
				IsSelectable = false;
				return;
			}
			
			// 技名を更新
			if (ItemName != null)
			{
				ItemName.gameObject.SetActive(true);
				ItemName.text = CardInfo.CardDefinition.Name;
			}
			
			// 技コストを更新
			if (CoolDownUnits != null)
			{
				CoolDownUnits.gameObject.SetActive(true);
				var cd_frame = (float)CardInfo.CardDefinition.CoolDownUnits;
				// CoolDownUnits are divided by 60 and shown with one decimal: 90 becomes "1.5s".
				CoolDownUnits.text = string.Format("{0:0.0}s", cd_frame/60f);
			}
			
			// 技威力を更新
			if (Damage != null)
			{	
				Damage.gameObject.SetActive(true);
				Damage.text = CardInfo.CardDefinition.Damage.ToString();
			}

			// 技アイコン：遅延ロードのコールバック。
			var sprite = UIResourceService.Instance.GetCardMoveImage(
					CardInfo.CardDefinition, this.ImageLoaded);

			// 【Caution】キャッシュ済みならば、遅延評価コールバック REQUEST_SUCCESS は呼ばれないのでこの時だけここで更新.
			ImageLoaded( sprite );

			// CategoryImage、Background、RarityStars、それぞれに画像が設定されていればそれを使ってUIに差し込む
			if (CategoryImage != null)
			{
				CategoryImage.gameObject.SetActive(true);
				CategoryImage.sprite = CardInfo.GetCategoryImage();
			}
			if (Background != null)
			{
				Background.gameObject.SetActive(true);
				Background.sprite = CardInfo.GetBackground();
			}

			if (Border != null)
			{
				Border.gameObject.SetActive(true);
				Border.sprite = CardInfo.GetBorderImage();
			}

			if (RarityStars != null)
			{
				RarityStars.gameObject.SetActive(true);
				int rarity = CardInfo.CardDefinition.Rarity;
				// Rarity is clamped to at least 1 and passed zero-based, so rarity 3 sets star
				// index 2 and rarity 0 or less sets 0.
				if (rarity <= 0)
				{
					rarity = 1;
				}
				RarityStars.SetStars(rarity - 1);
			}

			// Renames the GameObject to WazaCard_ followed by the card name, which labels it in
			// the hierarchy.
			name = string.Format ("WazaCard_{0}", CardInfo.CardDefinition.Name);
		}
		
		protected virtual void ImageLoaded( Sprite sprite )
		{
			// ItemImage is optional. This method runs when the delayed image arrives and is also
			// called directly with whatever sprite the request returned.
			if (ItemImage != null)
			{
				ItemImage.gameObject.SetActive(true);
				ItemImage.sprite = sprite;
			}
		}
	}
}
