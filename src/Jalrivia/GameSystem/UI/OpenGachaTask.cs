/*
 * Plays the pack-opening presentation for a fighter the player already owns, as a tutorial reward.
 * It shows the loading screen and picks the owned fighter with FighterId, or otherwise the owned
 * fighter with the highest rarity. It finds the catalog FighterProduct whose MetadataId matches
 * that fighter and wraps a single GrantResponse in a RewardInfo. The task ends when the pack
 * opening reports completion, or at once if no fighter is found.
 */
using System.Linq;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Managers;

namespace Jalrivia.GameSystem.UI
{
    public class OpenGachaTask : TutorialBaseTask
    {
        public int FighterId;

        protected override void OnExecute()
        {
            base.OnExecute();

            ViewManager.Instance.ShowPanel("pLoadingScreen", true, (panelObject) =>
            {
                LoadingScreenController controller = panelObject.GetComponent<LoadingScreenController>();
                if (controller != null)
                {
                    controller.SetParameters();
                }
            });

            RewardInfo reward = new RewardInfo { Origin = RewardInfo.RewardOrigin.Container};
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            // Takes the first owned fighter whose id matches.
            FighterInfo fighter = playerInfo.Fighters.FirstOrDefault(f => f.FighterId == FighterId);
            if(fighter == null)
            {
                // Fallback: picks the highest FighterRarity, and the strict comparison keeps the
                // first among ties. Rarities 2, 4, 4 select the first 4. With an empty list, the
                // fighter stays null.
                int maxRarity = -1;
                for(int i = 0; i < playerInfo.Fighters.Count; ++i)
                {
                    FighterInfo playerFighter = playerInfo.Fighters[i];
                    if(playerFighter.FighterRarity > maxRarity)
                    {
                        fighter = playerFighter;
                        maxRarity = playerFighter.FighterRarity;
                    }
                }
            }

            if(fighter != null)
            {
                // MetadataId is converted to an int before comparing it with the fighter id.
                string productId = playerInfo.Catalog.FindProductWithPredicate<FighterProduct>(p => { return System.Convert.ToInt32(p.MetadataId) == fighter.FighterId; }).ProductId;

                GrantResponse response = new GrantResponse(fighter.InstanceId,
                                                        productId,
                                                        "Fighter");
                reward.Initialize(new System.Collections.Generic.List<GrantResponse> { response });
                // EndAction waits for the pack-opening callback rather than running at once.
                PackOpeningController.ShowPackOpening(reward, () =>
                {
                    EndAction();
                });
            }
            else
            {
                D.Error("Unable to find fighter for open gacha task");
                EndAction();
            }
        }
    }
}
