/*
 * Shows one dojo challenge bout, with the player's attacker team and the challenge's defenders
 * side by side. ChallengeInfo's indexes pick the current attacker and defender, and each widget is
 * marked with its fight result. If Results is set when the view is enabled again, completion marks
 * are refreshed once and Results is cleared. SetContext and SetAIDifficulty fill the battle
 * context with the challenge, a random stage and fixed AI settings for the opponent slot at index
 * 1.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using ZalviDor.GameSystem.FighterCloning;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
  public class DojoChallengeSelectFighterView : SelectFighterView
  {
    public SelectFighterGrid OpponentGrid;
    public Text FightCountText;

    public DojoChallengeSelectFighterView()
    {
    }

    /// <summary>
    /// Keeps OnEnable from adding the deck listener again on every enable; OnDestroy removes it.
    /// </summary>
    private bool deckListenerAdded;

    public DojoChallengeInfo ChallengeInfo { get; set; }

    public BattleResults Results { get; set; }

    protected override void OnEnable()
    {
      base.OnEnable();
      if (Results != null)
      {
        UpdateFightCompletionState();
        Results = null;
      }
      if (!deckListenerAdded)
      {
        Jalrivia.Shared.EventSystem.Messenger.AddListener("NewDeckSelectedMsg", OnNewDeckSelected);
        deckListenerAdded = true;
      }
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      Jalrivia.Shared.EventSystem.Messenger.RemoveListener("NewDeckSelectedMsg", OnNewDeckSelected);
    }

    public override void Initialize(PlayerInfo playerInfo)
    {
      base.Initialize(playerInfo);
      int totalFights = DojoInfo.NumFightersForDojo;
      List<FighterInfo> attackersFromModel = DojoService.Instance.GetAttackers();

      // The fight counter is one-based: DefenderIndex 0 shows 1/N, where N is NumFightersForDojo.
      FightCountText.text = string.Format("{0}/{1}", ChallengeInfo.DefenderIndex + 1, totalFights);
      UserFighterInfo.FighterInfo = attackersFromModel[ChallengeInfo.AttackerIndex];
      OpponentInfo.FighterInfo = ChallengeInfo.Defenders[ChallengeInfo.DefenderIndex];

      // The opponent grid is refreshed only inside the teammate grid's callback, so completion
      // state and TeammateGridPopulated run after both grids hold widgets.
      TeammateGrid.RefreshList(attackersFromModel, () =>
      {
        // Here the defenders list only limits how many teammate widgets are initialized; attacker
        // results are looked up by instance id.
        InitializeWidgets(TeammateGrid.FighterWidgets, ChallengeInfo.Defenders, true);
        OpponentGrid.RefreshList(ChallengeInfo.Defenders, () =>
        {
          InitializeWidgets(OpponentGrid.FighterWidgets, attackersFromModel, false);
          UpdateFightCompletionState();
          TeammateGridPopulated();
        });
      });
    }

    public void UpdateFightCompletionState()
    {
      selectedOpponent = ChallengeInfo.Defenders[ChallengeInfo.DefenderIndex];
      DownloadClone(selectedOpponent);

      UpdateCompletionState(TeammateGrid.FighterWidgets);
      UpdateCompletionState(OpponentGrid.FighterWidgets);

      var currentAttackers = DojoService.Instance.GetAttackers();
      // When the service has no attackers, the attacker set in Initialize stays selected.
      if (currentAttackers != null)
      {
        UserFighterInfo.FighterInfo = currentAttackers[ChallengeInfo.AttackerIndex];
        TeammateGrid.SetSelectedItemFromObject(UserFighterInfo.FighterInfo);
      }
      OpponentInfo.FighterInfo = ChallengeInfo.Defenders[ChallengeInfo.DefenderIndex];
      OpponentGrid.SetSelectedItemFromObject(OpponentInfo.FighterInfo);

      ComparisonWidget.SetFighters(UserFighterInfo.FighterInfo, OpponentInfo.FighterInfo);
      SetFightersForComparison();
    }


    protected override void SetContext(System.Action OnSuccess, System.Action<string> OnFail)
    {
      var currentChallengeAttackers = DojoService.Instance.GetAttackers();
      selectedFighter = UserFighterInfo.FighterInfo;

      // The stage is chosen at random from all stage definitions each time a fight context is
      // built.
      StageName = RandomService.Instance.RandomValue(new List<StageDefinition>(GameDataStore.Instance.StageMap.Values)).InGameName;

      base.SetContext(() =>
      {
        context.ChallengeInfo = ChallengeInfo;
        context.Origin = (int)BattleContext.FightOrigin.DojoChallenge;

        // Skipped when the challenge is already active.
        if (!ChallengeInfo.ChallengeActive)
          ChallengeInfo.ActivateChallenge();

        context.Fighters[1].DisplayName = ChallengeInfo.ChallengeName;

        OnSuccess();
      }, OnFail);
    }

    protected override void SetAIDifficulty()
    {
      // The opponent AI uses a fixed middle difficulty of 0.5 and the dojo challenge action and
      // guardian overrides.
      context.Fighters[1].OutGameDifficultyNormalized = 0.5f;
      context.Fighters[1].AIActionOverride = BattleContext.AIType.DojoChallenge;
      context.Fighters[1].AIManagementOverride = BattleContext.AIGuardianType.DojoChallenge;
    }

    private void InitializeWidgets(List<CharacterInfoWidget> widgets, List<FighterInfo> opponents, bool isAttacker)
    {
      // Stops at the shorter list, so any extra widgets keep their previous IsAttacker and result.
      for (int i = 0; i < widgets.Count && i < opponents.Count; i++)
      {
        var widget = widgets[i];
        widget.IsAttacker = isAttacker;
        if (isAttacker)
          widget.OnResultSet(DetermineFighterResult(widget.FighterInfo.InstanceId), true);
        else
          widget.OnResultSet(DetermineOpponentResult(i), true);
      }
    }

    private void UpdateCompletionState(List<CharacterInfoWidget> widgets)
    {
      for (int i = 0; i < widgets.Count; i++)
      {
        var widget = widgets[i];
        // Depends on IsAttacker having been set by InitializeWidgets.
        if (widget.IsAttacker)
          widgets[i].OnResultSet(DetermineFighterResult(widgets[i].FighterInfo.InstanceId), false);
        else
          widgets[i].OnResultSet(DetermineOpponentResult(i), false);
      }
    }

    private void DownloadClone(FighterInfo opponent)
    {
      FighterCloningService.Instance.GetAIForCurrentChallenge(ChallengeInfo, (clone) =>
      {
        selectedOpponent.Clone.Value = clone;
        AssignOpponentClone(opponent);
      });
    }

    private BattleResults.ResultType DetermineFighterResult(string fighterInstanceId)
    {
      if (ChallengeInfo.ChallengeResults == null)
        return BattleResults.ResultType.None;
      for (int i = 0; i < ChallengeInfo.ChallengeResults.Count; i++)
      {
        FightingService.ResultAugmented resultAug = ChallengeInfo.ChallengeResults[i];
        // Returns the first result whose AttackerId equals the fighter's instance id. Results
        // without an AttackerId never match, and a fighter with no match gets None.
        if (resultAug.AttackerId != null && fighterInstanceId == resultAug.AttackerId)
          return (BattleResults.ResultType)resultAug.Result;
      }
      return BattleResults.ResultType.None;
    }

    private BattleResults.ResultType DetermineOpponentResult(int fightIndex)
    {
      if (ChallengeInfo.ChallengeResults == null)
        return BattleResults.ResultType.None;

      // Opponent results are positional: fight i maps to ChallengeResults[i], so once the list is
      // non-null it needs an entry for every opponent widget index.
      return (BattleResults.ResultType)ChallengeInfo.ChallengeResults[fightIndex].Result;
    }

    protected override void FighterGrid_ItemSelected(FillableGridItem obj)
    {
      base.FighterGrid_ItemSelected(obj);
      SetFightersForComparison();
    }

    private void OnNewDeckSelected()
    {
      UserFighterInfo.OnFighterDeckUpdated();
    }
  }
}
