/*
 * Display data for one leaderboard row, built from a server entry by LeaderboardController.
 */
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using UnityEngine;
using System;

public class LeaderboardPlayerInfo
{
    public int PlayerRank;
    public Sprite FighterPortraitSprite;
    public string PlayerName;
    public string TopFighterName;
    public int WinCount;

    public LeaderboardPlayerInfo(string fighterId, int playerRank, string playerName, int winCount)
    {
        PlayerRank = playerRank;
        // A missing name becomes a placeholder with a random number from 1000 to 9998, because
        // Unity's integer Random.Range excludes its maximum. The number changes on every rebuild.
        if (string.IsNullOrEmpty(playerName))
            playerName = "Fighter" + UnityEngine.Random.Range(1000, 9999);

        PlayerName = playerName;
        WinCount = winCount;

        // With a fighter id, the portrait and short name come from the catalog product found
        // through FightingService; without one, the row has no portrait and shows Unknown.
        if (fighterId != null)
        {
            FightingService fightingService = ServiceLocator.Get<FightingService>();
            var fighter = fightingService.PlayerInfo.Catalog.FindProductWithId<Jalrivia.Shared.GameAPIService.StoreAPI.FighterProduct>(fighterId);
            var fighterInfo = Jalrivia.GameSystem.FighterInfo.CreateFromProduct(fighter, Jalrivia.GameSystem.FighterInfo.AgentTypes.Display);

            FighterPortraitSprite = fighterInfo.GetSmallPortrait();
            TopFighterName = fighterInfo.FighterDefinition.DisplayNameShort;
        }
        else
        {
            FighterPortraitSprite = null;
            TopFighterName = "Unknown";
        }
       
    }
}
