/*
 * Lets the player set a dojo defense team and shows progress toward a key earned by that team.
 * Time points and damage points from the dojo service add up toward MaxPoints. When the sum
 * reaches MaxPoints, or the service reports IsMax, the key button becomes usable. Saving a new
 * team may reset key progress, so the player is asked first unless progress is near zero. Claiming
 * a key plays KeyActivatedSequence, whose finish callback offers to open the vault.
 */
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Views.Components.Views;
using ZalviDor.Common;
using Flux;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
  public class DojoChallengeSelectDefendersView : SelectTeamView
  {
    /// <summary>
    /// Fraction of MaxPoints below which a team change is saved without confirmation. With
    /// MaxPoints 1000, 0 accumulated points skips the prompt, while 1 point (0.001) brings it up.
    /// </summary>
    public const float MinPctBarBeforeAskForReset = 0.001f;
    public ProgressBar TimeProgress;
    public ProgressBar DamageProgress;
    public ProgressBar OverallProgress;
    public Image KeyTypeImage;
    public Image KeyCompleteTypeImage;
    public Button SetDefendersButton;
    public RectTransform DamageTextObject;
    public RectTransform TimeTextObject;
    public Button UnLockKeyButton;
    public GameObject KeyAvailableFx;
    public IncrementingNumericText DefensiveWinsText;
    public IncrementingNumericText AccumulatedDamagePointText;
    public IncrementingNumericText AccumulatedTimePointsText;
    public FSequence KeyActivatedSequence;
    private DojoService.DojoDefenseBarState defenseBarState;

    public DojoChallengeSelectDefendersView()
    {
    }

    protected override void Awake()
    {
      base.Awake();
      // Clears any listeners already on the sequence; Initialize adds the one handler this view
      // uses.
      KeyActivatedSequence.OnFinishedCallback.RemoveAllListeners();
    }

    public override void Initialize(ref List<FighterInfo> team, int requiredCount, bool defending)
    {
      base.Initialize(ref team, requiredCount, defending);
      // The key stays disabled until the progress request answers. The set-defenders button stays
      // hidden until a selected fighter is tapped.
      SetKeyEnabled(false);
      UpdateKeyProgress();
      SetButtonsForEdit(false);
      // Removing before adding keeps repeated Initialize calls from stacking KeyActivationComplete
      // handlers.
      KeyActivatedSequence.OnFinishedCallback.RemoveAllListeners();
      KeyActivatedSequence.OnFinishedCallback.AddListener(KeyActivationComplete);
    }

    public void LockDojoDefenseTeam()
    {
      DojoService.Instance.GetKeyProgress(barState =>
      {
        OverallProgress.MaxValue = barState.MaxPoints;
        OverallProgress.Value = barState.AccumulatedPoints;
        // Only AccumulatedPoints is compared here, not damage points. A MaxPoints of zero also
        // saves without asking and short-circuits before the division.
        if (barState.MaxPoints == 0 || (float)barState.AccumulatedPoints/(float)barState.MaxPoints < MinPctBarBeforeAskForReset)
          UpdateDojo(() => { }, error => DialogModel.ShowTryAgainLaterDialog(error));
        else
          DialogModel.ShowGenericYesNoDialog("Reset Key?", "Selecting a new defensive team will reset your key progress", "OK", "Cancel", yes =>
          {
            if (yes)
              UpdateDojo(() => { }, error => DialogModel.ShowTryAgainLaterDialog(error));
            else
            {
              // Declining restores the defensive team stored in the dojo model and discards the
              // unsaved selection.
              var previousFighters = DojoService.Instance.DojoDataModel.DefensiveDojo.Fighters;
              Initialize(ref previousFighters, previousFighters.Count, true);
            }
          });
      }, error => DialogModel.ShowTryAgainLaterDialog(error));
    }

    public void KeySelected()
    {
      // Disabled while the claim is pending and re-enabled only if the claim fails.
      SetKeyEnabled(false);
      DojoService.Instance.ClaimKey(keyGrantResponse =>
      {
        var player = FightingService.Instance.PlayerInfo;
        // Current key container items, passed along with each granted key to the analytics event.
        var previousKeyInventoryItems = player.Inventory.Value.FindByType<KeyContainerInventoryItem>().ToList();
        foreach (var keyGrant in keyGrantResponse.Keys)
          ClydeEventBuilder.KeyInSendEventCLYDE(previousKeyInventoryItems, keyGrant);
        KeyActivatedSequence.Play();
      }, error =>
      {
        DialogModel.ShowTryAgainLaterDialog(error);
        SetKeyEnabled(true);
      });
    }

    protected override void SelectedFightersGrid_ItemSelected(FillableGridItem obj)
    {
      // Tapping a selected fighter means the team is being edited, so the set-defenders button is
      // shown.
      SetButtonsForEdit(true);
      base.SelectedFightersGrid_ItemSelected(obj);
    }

    private void UpdateKeyProgress()
    {
      int currentStrength = FighterInfo.GetTeamPowerRating(SelectedFightersGrid.Fighters);
      // The first team-map row whose rating range strictly contains the team's power rating picks
      // the key art; with no match, the previous sprites stay.
      var data = GameDataStore.Instance.DojoChallengeTeamMap.Values.FirstOrDefault(r => r.RatingStart < currentStrength && r.RatingEnd > currentStrength);
      if (data != null)
      {
        KeyTypeImage.sprite = UIResourceService.Instance.GetItemImage((data.GetCatalogDefinition()).SpriteName);
        KeyCompleteTypeImage.sprite = KeyTypeImage.sprite;
      }
      DojoService.Instance.GetKeyProgress(barState =>
      {
        defenseBarState = barState;
        // Example: 50 time points and 30 damage points with MaxPoints 200 give a combined 80. The
        // overall and damage bars fill to 80/200 and the time bar to 50/200. The time label sits
        // at 0.25 showing 50, and the damage label sits at 0.4 showing 30.
        int combinedBarPoints = barState.AccumulatedPoints + barState.DamagePoints;
        SetBarState(OverallProgress, combinedBarPoints, barState.MaxPoints, combinedBarPoints, null);
        SetBarState(TimeProgress, barState.AccumulatedPoints, barState.MaxPoints, barState.AccumulatedPoints, TimeTextObject);
        SetBarState(DamageProgress, combinedBarPoints, barState.MaxPoints, barState.DamagePoints, DamageTextObject);
        DefensiveWinsText.Value = defenseBarState.DefendingWins;
        AccumulatedDamagePointText.Value = barState.DamagePoints;
        AccumulatedTimePointsText.Value = barState.AccumulatedPoints;
        // The key unlocks when the combined points reach MaxPoints, for example 200 of 200, or
        // when the service flags IsMax.
        SetKeyEnabled(combinedBarPoints >= defenseBarState.MaxPoints || defenseBarState.IsMax);
      }, error => DialogModel.ShowTryAgainLaterDialog(error));
    }

    private void SetButtonsForEdit(bool editActive)
    {
      SetDefendersButton.gameObject.SetActiveSafe(editActive);
    }

    private void UpdateDojo(System.Action OnSuccess, System.Action<string> OnFail)
    {
      // After the service saves the team, the edit button is hidden and key progress is fetched
      // again; failures go to OnFail.
      DojoService.Instance.UpdateDojo(SelectedFightersGrid.Fighters, () =>
      {
        SetButtonsForEdit(false);
        UpdateKeyProgress();
      }, OnFail);
    }

    private void SetBarState(ProgressBar bar, int barValue, int maxPoints, int textValue, RectTransform textRect)
    {
      bar.MaxValue = maxPoints;
      bar.Value = barValue;
      if (textRect != null)
      {
        // The label anchors at the end of the fill, as a 0–1 fraction of maxPoints, or at 0 when
        // maxPoints is 0.
        var normalizedValue = maxPoints != 0 ? (float)barValue/(float)maxPoints : 0f;
        textRect.anchorMin = new Vector2(normalizedValue, 0.5f);
        textRect.anchorMax = new Vector2(normalizedValue, 0.5f);
        textRect.anchoredPosition = Vector2.zero;
      }
    }

    private void SetKeyEnabled(bool enabled)
    {
      UnLockKeyButton.interactable = enabled;
      KeyAvailableFx.gameObject.SetActiveSafe(enabled);
    }

    private void KeyActivationComplete(FSequence sequence)
    {
      sequence.gameObject.SetActiveSafe(false);
      DialogModel.ShowGenericYesNoDialog("Success", "Key complete - go to your vault now?", "OK", "Cancel", yes =>
      {
        if (yes)
          Singleton<ViewManager>.Instance.ShowPanel("pVaultPanel", true, (System.Action<GameObject>)(panelObject =>
          {
            var controller = panelObject.GetComponent<VaultController>();
            // Marks the vault as opened from the dojo challenge.
            controller.Model.Caller = VaultModel.eCaller.DojoChallenge;
          }));
      });
    }
  }
}
