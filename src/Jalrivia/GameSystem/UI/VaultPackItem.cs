/*
 * Grid cell for one pack. Initialize shows the pack sprite, the upper-cased container name and the
 * amount from its VaultPackItemInfo. A click asks FightingService to unlock that pack.
 */
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using UnityEngine.UI;
namespace Jalrivia.GameSystem.UI
{
	using Jalrivia.GameSystem.Services;
	using Jalrivia.GameSystem.UI.Helper;
	using Jalrivia.Shared.Managers;

	public class VaultPackItem : FillableGridItem
	{
		public VaultPackItemInfo Info 
		{ 
			get { return this.GridObject as VaultPackItemInfo; }
		}
    
		public Image PackImage;
		public Text QuantityText;
		public Text ChestNameText;

		public override void Initialize ()
	    {
			base.Initialize ();
			UpdateVaultPack();
			UpdateVaultPackQuantity();
	    }

		private void UpdateVaultPack ()
		{
			PackImage.sprite = Info.PackImage;
			ChestNameText.text = Info.Container.DisplayName.ToUpper(); 
		}

		private void UpdateVaultPackQuantity ()
		{
			QuantityText.text = Info.Amount.ToString();
		}

		public void OnVaultPackClicked ()
		{			
			// The success callback does nothing. A failure shows a try-again-later dialog with the
			// error.
			FightingService.Instance.UnlockPack(Info.Container, () => { }, error =>
            {
                DialogModel.ShowTryAgainLaterDialog(error);
            });
		}
	}
}
