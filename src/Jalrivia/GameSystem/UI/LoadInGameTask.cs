/*
 * Sets up and launches a scripted two-fighter tutorial fight. OnExecute unloads a preview or
 * initialization fight scene if one is loaded, then builds a BattleContext from fighter
 * definitions and deck templates in GameDataStore. It publishes that context on BindingService,
 * starts loading the fight scene and shows the loading screen. OnUpdate then reapplies manual card
 * dealing and health recovery each frame until the fight becomes active, forces the opponent's AI
 * behaviour, and ends the task.
 */
#define DEBUG_LEVEL_ERROR

using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using ZalviDor.Common;
using System.Collections.Generic;
using UnityEngine;
using Jalrivia.GameSystem.Definitions;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.UI 
{
    public class LoadInGameTask : TutorialBaseTask
    {
        /// <summary>
        /// Context built by OnExecute; OnUpdate reads the context back from BindingService rather
        /// than from this field.
        /// </summary>
        private BattleContext battleContext = null;

        /// <summary>
        /// Fighter ids are keys into GameDataStore.FighterMap, and deck template ids are passed to
        /// CreateFighterAI for the matching side.
        /// </summary>
        public int UserFighterId = 1002;
        public int OpponentFighterId = 1015;
        public int UserDeckTemplateId = 1002;
        public int OpponentDeckTemplateId = 1015;   // over ride me with opponent deck template id
        /// <summary>
        /// Passed only for the user fighter; the opponent is created with -1 in this position.
        /// </summary>
        public int MasteryTemplateId = 1002;

        /// <summary>
        /// Both overrides are applied to Fighters[1], the opponent, at setup and again through
        /// ForceAIBehaviour once the fight is active.
        /// </summary>
        public int AIActionOverride = 4;
        public int AIManagementOverride = 4;


        protected override void OnExecute()
        {
            base.OnExecute();
            if (BindingService.Instance.Context != null)
            {
                // Only preview and initialization scenes are unloaded here; any other existing
                // context is simply replaced further down.
                if (BindingService.Instance.Context.BattleType == BattleContext.FightType.FighterPreview || BindingService.Instance.Context.BattleType == BattleContext.FightType.Initialization)
                {
                    BindingService.Instance.UnloadFightScene(false,false, null);
                }
            }

            battleContext = new BattleContext();
            battleContext.BattleType = BattleContext.FightType.Tutorial;

            GameDataStore dataStore = GameDataStore.Instance;
            FighterDefinition opponentDefinition = null;
            FighterInfo opponentFighter = null;
            // A missing definition leaves the fighter null, which the check below turns into an
            // error and an early end.
            if (dataStore.FighterMap.TryGetValue(OpponentFighterId, out opponentDefinition))
            {
                opponentFighter = FighterInfo.CreateFighterAI(opponentDefinition, OpponentDeckTemplateId, -1, 0);
            }
            FighterInfo userFighter = null;
            FighterDefinition userDefinition = null;
            if (dataStore.FighterMap.TryGetValue(UserFighterId, out userDefinition))
            {
                userFighter = FighterInfo.CreateFighterAI(userDefinition, UserDeckTemplateId, MasteryTemplateId, 0);
            }
            // If either id is missing, both ids are logged and the task ends before the new
            // context is published or a scene is loaded.
            if (opponentFighter == null || userFighter == null)
            {
                D.Error("Error loading in game task user metadata id: {0}, opponent metadata id {1}",UserFighterId,OpponentFighterId);
                EndAction();
                return;
            }

            // Order matters: index 0 is the user and index 1 the opponent, and the AI override
            // code relies on index 1.
            battleContext.Fighters.Add(new FighterContext { Fighter = userFighter });
            battleContext.Fighters.Add(new FighterContext { Fighter = opponentFighter });

            // Each fighter context points at the other as its opponent.
            battleContext.Fighters[0].Opponent = battleContext.Fighters[1];
            battleContext.Fighters[1].Opponent = battleContext.Fighters[0];

            battleContext.StageName = "s008";

            // Published before the scene load starts, so OnUpdate and the load callback can find
            // it through BindingService.
            BindingService.Instance.Context = battleContext;

            for (int j = 0; j < battleContext.Fighters.Count; j++)
            {
                battleContext.Fighters[j].FighterIndex = j;
                // FighterIndex and Deck are assigned before Initialize is called for each fighter.
                battleContext.Fighters[j].Deck = battleContext.Fighters[j].Fighter.ActiveDeck;

                battleContext.Fighters[j].Initialize();
            }

            battleContext.Fighters[1].AIActionOverride = AIActionOverride;
            battleContext.Fighters[1].AIManagementOverride = AIManagementOverride;

            D.Log(battleContext.ToString());

            // Once the scene has loaded, the callback turns on manual card dealing and health
            // auto-recovery; OnUpdate keeps reapplying both until the fight is active.
            BindingService.Instance.LoadFightScene(true, true, () =>
            {
                battleContext.SetManualCardDealMode();
                battleContext.SetAutoRecoverHealthMode(true,true);
            });

            ViewManager.Instance.ShowPanel("pLoadingScreen", true, (panelObject) =>
            {
                LoadingScreenController controller = panelObject.GetComponent<LoadingScreenController>();
                if (controller != null)
                {
                    controller.SetParameters();
                }
            });

        }

        protected override void OnUpdate()
        {
            base.OnUpdate();

            BattleContext battleContext = BindingService.Instance.Context;
            // If the shared context has been cleared, the task ends instead of waiting forever.
            if( battleContext == null)
            {
                EndAction();
                return;
            }

            battleContext.SetManualCardDealMode();
            battleContext.SetAutoRecoverHealthMode(true, true);

            // The task stays running until FightActive is set; note ForceAIBehaviour takes the
            // management override first and the action override second.
            if ( battleContext.FightActive )
            {
                battleContext.Fighters[1].ForceAIBehaviour(AIManagementOverride, AIActionOverride);
                EndAction();
            }
        }

        /// <summary>
        /// Builds a deck of up to MAX_NUM_CARDS_IN_DECK cards whose FighterId matches, in CardMap
        /// enumeration order. For example, with a limit of 30 and 45 matching cards, only the first
        /// 30 are added; a negative id gives an empty deck.
        /// </summary>
        private DeckInfo BuildDeck(int outGameId)
        {
            DeckInfo deck = new DeckInfo();

            GameDataStore dataStore = GameDataStore.Instance;
            // The float constant is truncated to an int.
            int defaultCardCount = (int)GameDataStore.Instance.ConstantsFloatMap["MAX_NUM_CARDS_IN_DECK"].Value;
            List<CardDefinition> selectCards = dataStore.CardMap.Values.Where(v => v.FighterId == outGameId).Take(defaultCardCount).ToList();

            List<CardInfo> cards = new List<CardInfo>();
            if (outGameId >= 0)
            {
                for (int i = 0; i < defaultCardCount && i < selectCards.Count; ++i)
                {
                    cards.Add(new CardInfo(selectCards[i]));
                }
            }

            deck.AddCards(cards);

            return deck;
        }
    }
}
