/*
 * Lists the available dojo challenges as a grid of nodes and passes the chosen one to
 * DojoChallengeSelectFighterView. ShowChallenges fills the teammate grid, rank widget and team
 * strength from the service's attackers, then fills the challenge list from the dojo data model.
 * Selecting a node stores its challenge on the fighter view and raises OpponentSelected. The back
 * button closes the fighter view when it is open.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem.UI
{
  public class DojoChallengeSelectOpponentView : FillableGrid<DojoChallengeNode>
  {
    public SelectFighterGrid TeammateGrid;
    public DojoChallengeSelectFighterView SelectFighterView;
    public DojoChallengeTeamStrengthView TeamStrengthView;
    public DojoChallengeRankWidget RankWidget;

    public DojoChallengeSelectOpponentView()
    {
    }
    
    public System.Action OpponentSelected { get; set; }

    public void Initialize(PlayerInfo aPlayerInfo)
    {
      this.SelectFighterView.gameObject.SetActiveSafe(false);
    }
    
    public void RefreshDojoChallengeList()
    {
      // Any failure of the refresh is answered with the not-enough-currency dialog, whose confirm
      // button opens the store on its gem category.
      DojoService.Instance.RefreshDojoChallenges(true, () =>
      {
        RefreshList(DojoService.Instance.DojoDataModel.DojoChallenges.Value, () => { });
      }, error =>
      {
        DialogModel.ShowGenericYesNoDialog("YOU NEED MORE CURRENCY", "You cannot afford this item at the moment!", "BUY GEMS", "CANCEL", toStore =>
        {
          if (toStore)
            Singleton<ViewManager>.Instance.ShowPanel("pStorePanel", true, storePanel =>
            {
              StoreController controller = storePanel.GetComponent<StoreController>();
              controller.DisplayPremium();
              controller.View.ToggleHightlight(StoreView.ItemCategory.Gem);
              controller.View.ToggleText(StoreView.ItemCategory.Gem);
            });
        });
      });
    }

    public bool ProcessBackPressed()
    {
      bool eventHandled = false;
      if (SelectFighterView.gameObject.activeSelf)
      {
        SelectFighterView.gameObject.SetActiveSafe(false);
        eventHandled = true;
      }
      // True only when this call closed the fighter view, so the caller can tell whether the back
      // press was used.
      return eventHandled;
    }

    public void RewardClaimed()
    {
      this.SelectFighterView.gameObject.SetActiveSafe(false);
    }

    public void GoToTreasureRoom()
    {
      Singleton<ViewManager>.Instance.ShowPanel("pInventoryPanel", true, null);
    }

    public void ShowChallenges()
    {
      // Expects attackers to be set in the service, since Count is read without a null check.
      var attackers = DojoService.Instance.GetAttackers();

      TeammateGrid.Initialize(attackers, attackers.Count, () =>
      {
        RankWidget.Reset();
        DojoService.Instance.GetAttackingRank(statsResponse =>
        {
          var rating = FighterInfo.GetTeamPowerRating(attackers);
          RankWidget.Refresh(statsResponse.GetAttackingFights(), statsResponse.GetAttackingVictories(), statsResponse.GetAttackingDamage(), rating);
        }, error => RankWidget.Reset());
      }, Definitions.ElementDefinition.ElementType.None);

      TeamStrengthView.Team = attackers;
      // Each node's post-match state is updated only after the list has been rebuilt.
      RefreshList(DojoService.Instance.DojoDataModel.DojoChallenges.Value, () => UpdatePostMatch());

      SelectFighterView.gameObject.SetActiveSafe(false);
    }

    public void SelectOpponent(DojoChallengeInfo challengeInfo)
    {
      // Set before OpponentSelected fires so its handlers see the new challenge.
      SelectFighterView.ChallengeInfo = challengeInfo;
      if (OpponentSelected != null)
        OpponentSelected();
    }
    
    public void UpdatePostMatch()
    {
      for (int i = 0; i < GridItems.Count; i++)
        GridItems[i].UpdatePostMatch();
    }
    
    protected override void OnItemSelected(FillableGridItem obj)
    {
      var item = obj as DojoChallengeNode;
      SelectOpponent(item.ChallengeInfo);
    }

    private void ChallengesUpdated(List<DojoChallengeInfo> challenges)
    {
      // A null list leaves the current grid unchanged.
      if (challenges != null)
        RefreshList(challenges, () => { });
    }
  }
}
