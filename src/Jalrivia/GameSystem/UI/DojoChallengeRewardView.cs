/*
 * Fillable grid whose cells are dojo challenge reward items.
 */
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
  public class DojoChallengeRewardView : FillableGrid<DojoChallengeRewardItem>
  {
    public DojoChallengeRewardView()
    {
    }
  }
}
