/*
 * Pre-fight screen that shows both fighters while the battle loads. Focusing resets it, starts the
 * controller's battle loading coroutine, fills the player's own panel from the selected fighter
 * and deck, and requests that fighter's portrait. Update then polls until the battle core exists,
 * this page is current and the rival player's data is available, and builds the rival panel and
 * portrait from it once. Portraits start fully transparent and fade in when their sprite arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.Common;
using static ZalviDor.Common.BattleContext;
using ZalviDor.Common.UIResourceManagement;
using ZalviDor.ElbeTo;
using ZalviDor.BattleCore;
using Jalrivia.Shared.GameData;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.Extensions;
using Jalrivia.Shared.GameAPIService.BattleAPI;
using Jalrivia.Shared.Extensions;
using Jalrivia.GameSystem.UI;

public class BluetoothPrefighterView : BluetoothViewBase
{
    public BluetoothPrefighterInfoView ownPrefighter;
    public BluetoothPrefighterInfoView enemyPrefighter;

    public Image player1Image;
    public Image player2Image;
    bool isPrepareFinished = false;

    public override void Initialize(BluetoothController controller)
    {
        base.Initialize(controller);
    }

    public override void OnFocused(int index)
    {
        // Cleared on each focus, so the rival panel is built again each time this page opens.
        isPrepareFinished = false;

        player1Image.sprite = null;
        player2Image.sprite = null;

        StartCoroutine(Controller.IE_LoadBattle());

        ownPrefighter.Setup(Controller.selectedFighter, Controller.selectedDeck);
        // Alpha drops to 0 at once (duration 0), so no old image shows before the loaded portrait
        // fades in.
        player1Image.CrossFadeAlpha(0, 0, true);
        player2Image.CrossFadeAlpha(0, 0, true);
        UIResourceService.Instance.GetFighterFullPortrait(Controller.selectedFighter.FighterId, OnLoadPlayer1CharacterFinished);
    }

    void Update()
    {
        // Only a wait of the Rematch type is closed here; other wait types are left open by this
        // page.
        if (BluetoothWaitRematchDialog.Instance != null
            && BluetoothWaitRematchDialog.waitType == BluetoothWaitRematchDialog.eWaitType.Rematch)
        {
            BluetoothWaitRematchDialog.Instance.Cleanup();
        }

        if (isPrepareFinished) 
            return;

        if (BattleCoreMain.instance == null)
            return;

        if (Controller == null 
            || Controller.View.CurrentMode != BluetoothMode.Prefighter)
            return;

        var playerInterface = BattleCoreMain.instance.getPlayerInterface(BattleCoreMain.instance.rival_player_no);
        if(playerInterface != null)
        {
            // The rival's fighter info is built from the character id, the max life cast to int
            // and the rarity reported over the link.
            var fighter = BattleCoreMain.GenerateFighterInfo(playerInterface.getCharacterID(), 
                (int)playerInterface.getLifeMax(),
                playerInterface.getRarity(),
                0, "User");
            UIResourceService.Instance.GetFighterFullPortrait(fighter.FighterDefinition.Id, OnLoadPlayer2CharacterFinished);

            // The enemy panel is built with a level of 0 and the deck the game builds for the
            // rival's character; the link carries no deck name.
            var rivalDeck = BattleCoreMain.BuildDeck(playerInterface.getCharacterID());
            rivalDeck.FighterName = fighter.FighterDefinition.Name;
            enemyPrefighter.Setup(fighter, rivalDeck);
            isPrepareFinished = true;
        }
    }


    void OnLoadPlayer1CharacterFinished(Sprite sprite)
    {
        // The fade to full alpha takes 0.3 seconds and ignores the time scale.
        player1Image.CrossFadeAlpha(1, 0.3f, true);
        player1Image.sprite = sprite;
    }

    void OnLoadPlayer2CharacterFinished(Sprite sprite)
    {
        player2Image.CrossFadeAlpha(1, 0.3f, true);
        player2Image.sprite = sprite;
    }
}
