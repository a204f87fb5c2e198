/*
 * Grid cell for one key item. Initialize reads its VaultKeyItemInfo and shows the key sprite, name
 * and amount. Info is the grid object cast with "as", so it is null for any other type.
 */
using Jalrivia.GameSystem.UI.Helper;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class VaultKeyItem : FillableGridItem
	{
		public VaultKeyItemInfo Info 
		{ 
			get { return this.GridObject as VaultKeyItemInfo; }
		}
    
		public Image KeyImage;
		public Text QuantityText;
		public Text KeyLevelText;

		public override void Initialize ()
	    {
			base.Initialize ();
			UpdateVaultKey();
			UpdateVaultPackQuantity();
	    }

		private void UpdateVaultKey ()
		{
			KeyImage.sprite = Info.KeyImage;
			KeyLevelText.text = Info.KeyName;
		}

		private void UpdateVaultPackQuantity ()
		{
			QuantityText.text = Info.Amount.ToString();
		}
	}
}
