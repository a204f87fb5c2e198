/*
 * Lets the player pick a dojo challenge attack team and previews the rewards and attacking rank
 * that the team's power rating earns. Each change to the selection re-filters the reward grid and
 * re-requests rank stats; a change arrives through the base view's fighters-selected event, and
 * Initialize also runs the same update once. Locking first passes the attacker check and the
 * friend-cooldown check. Only then is the team stored and locked in the dojo service, after which
 * FindOpponentsSelected fires.
 */
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
  public class DojoChallengeSelectAttackersView : SelectTeamView
  {
    public DojoChallengeRewardView RewardView;
    public DojoChallengeRankWidget RankWidget;
    public Button FindOpponentsButton;
    public Button ContinueButton;

    public DojoChallengeSelectAttackersView()
    {
    }

    public System.Action FindOpponentsSelected { get; set; }

    protected override void Awake()
    {
      base.Awake();
      // Paired with the removal in OnDestroy, so the handler is attached once for the life of the
      // instance.
      OnFightersSelected += AttackersSelected;
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      OnFightersSelected -= AttackersSelected;
    }

    public override void Initialize(ref List<FighterInfo> team, int requiredCount, bool defending)
    {
      // Read before base initialization runs. A non-null attacker list means opponents were
      // already found, so Continue is shown instead of Find Opponents.
      bool challengesFoundAlready = DojoService.Instance.GetAttackers() != null;
      base.Initialize(ref team, requiredCount, defending);
      AttackersSelected(team);
      UpdateButtonState(challengesFoundAlready);
    }

    public void LockDojoChallengeTeam()
    {
      List<FighterInfo> fighters = SelectedFightersGrid.Fighters;
      // Returns silently when the attackers are not ready to lock; no dialog is shown in that
      // case.
      if (!AttackService.Instance.AttackersReadyToLock(fighters))
        return;
      SocialService.Instance.FriendReadyToLock(fighters, (System.Action<bool>) (canBeLocked =>
      {
        if (!canBeLocked)
        {
          DialogModel.ShowGenericOkDialog("FriendOnCooldown", "Can't borrow a Friend Fighter while in Cooldown!", "OK", (System.Action) null);
          return;
        }
        DojoService instance = DojoService.Instance;
        instance.SetAttackingTeam(fighters);
        instance.LockTeam((System.Action) (() =>
        {
          if (FindOpponentsSelected != null)
            FindOpponentsSelected();
          ClydeEventBuilder.ModeBeginSendEventCLYDE(BattleContext.FightOrigin.DojoChallenge);
        }), (System.Action<string>) (error => DialogModel.ShowTryAgainLaterDialog(error)));
      }), (System.Action<string>) (error => DialogModel.ShowTryAgainLaterDialog(error)));
    }

    private void UpdateButtonState(bool challengesFoundAlready)
    {
      FindOpponentsButton.gameObject.SetActiveSafe(!challengesFoundAlready);
      ContinueButton.gameObject.SetActiveSafe(challengesFoundAlready);
    }

    private void AttackersSelected(List<FighterInfo> fighters)
    {
      int powerRating = FighterInfo.GetTeamPowerRating(fighters);
      // Keeps reward rows whose level range strictly contains the rating and orders them by
      // RateDifferenceStart. For example, rating 500 matches a 400–600 row but not a 500–700 row,
      // because both bounds exclude equality.
      List<DojoChallengeRewardsDefinition> list = (from r in GameDataStore.Instance.DojoChallengeRewardsMap.Values
        where r.LevelStart < powerRating && r.LevelEnd > powerRating
        orderby r.RateDifferenceStart
        select r).ToList();
      RewardView.RefreshList(list, (System.Action) (() => { }), null, -1, true);
      // Cleared before the asynchronous rank request so old stats are not shown while it is
      // pending; the error path clears it again.
      RankWidget.Reset();
      DojoService.Instance.GetAttackingRank((System.Action<DojoService.DojoAttackingStatsResponse>) (statsResponse => RankWidget.Refresh(statsResponse.GetAttackingFights(), statsResponse.GetAttackingVictories(), statsResponse.GetAttackingDamage(), powerRating)), (System.Action<string>) (error =>
      {
        D.Log(string.Format("Unable to retrieve attacking rank stats: {0}", error));
        RankWidget.Reset();
      }));
    }
  }
}
