/*
 * Grid cell for one dojo challenge reward: after base initialization it reads the cell's grid
 * object as a reward definition and shows the sprite of that reward's catalog item.
 */
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
  public class DojoChallengeRewardItem : FillableGridItem
  {
    public Image RewardImage;

    public DojoChallengeRewardItem()
    {
    }

    public DojoChallengeRewardsDefinition RewardDefinition
    {
      get
      {
        return this.GridObject as DojoChallengeRewardsDefinition;
      }
    }

    public override void Initialize()
    {
      base.Initialize();
      DojoChallengeRewardsDefinition rewardDefinition = this.RewardDefinition;
      // A cell whose object is not a reward definition keeps its current image.
      if (rewardDefinition == null)
        return;
      RewardImage.sprite = UIResourceService.Instance.GetItemImage((rewardDefinition.GetCatalogDefinition()).SpriteName);
    }
  }
}
