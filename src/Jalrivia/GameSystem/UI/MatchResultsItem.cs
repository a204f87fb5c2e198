/*
 * Grid cell for one match reward. Initialize fills the image and the amount (an amount of 3 shows
 * "X3") from its grid data. PlayVFX spawns the reward's particle effect under the cell, aimed at
 * its target, and StopVFX plays it off and destroys it.
 */
using ZalviDor.Common;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class MatchResultsItem : FillableGridItem
	{
		public MatchResultsItem()
		{
		}

		public MatchResultItemInfo Info
		{
			get
			{
				// Null when the grid data is not a MatchResultItemInfo.
				return GridObject as MatchResultItemInfo;
			}
		}

		public MoveParticleToPos ParticleController;
		
		public Image itemImage;
		public Text itemAmountText;
		
		public override void Initialize()
		{
			base.Initialize();

			itemImage.sprite = Info.ItemImage;
			itemAmountText.text = "X" + Info.ItemAmount;
		}
		
		public void PlayVFX()
		{
			// Rewards without a particle prefab (neither HC nor SC currency) spawn no effect.
			if (Info.ParticleToSpawn != null)
			{
				ParticleController = GameObject.Instantiate(Info.ParticleToSpawn);
				ParticleController.target = Info.ParticleTarget;

				// Parents with world position not kept, so the effect sits at its local offset
				// inside the cell.
				ParticleController.transform.SetParent(transform, false);
				
				ParticleController.m_System.Play(true);
			}
		}
		
		public void StopVFX()
		{
			if (ParticleController != null)
			{
				ParticleController.m_System.Play(false);
				GameObject.Destroy(ParticleController.gameObject);
			}
		}
	}
}
