/*
 * Holds the state of one fight: its fighters, stage, origin, type, linked story, challenge or
 * event info, and runtime flags. It also forwards per-fighter commands to the engine through
 * EngineEvent. UpdateFighters only ticks fighters while FightActive is true, and setting
 * FightActive to true in a Regular fight initializes every fighter's clone. Persistent health
 * writes reach the fighter's info unless the fight is a dojo challenge with no ChallengeInfo.
 * Forced card deals look up a card in the fighter's deck, send its in-game id to the engine and
 * record it as the last forced card.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviDor.BattleCore;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Definitions;

namespace ZalviDor.Common
{
    public class BattleContext
    {
        public enum BluetoothMode
        {
            None = -1,
            Top = 0,
            DeviceList,
            Connection,
            InvitationReceive,
            CharaSelect,
            WazaSelect,
			Prefighter
        }

        public enum CardDealMode
        {
            Regular = 0,
            Manual,
        }

        public enum FightOrigin
        {
            None = -1,
            Story = 0,
            DojoChallenge,
            LiveEvent,

            /// <summary>
            /// Story starts at 0, so NumOrigins equals the number of real origins, which is 3.
            /// </summary>
            NumOrigins
        }

        /// <summary>
        /// The FightOrigin values as the int constants Origin holds.
        /// </summary>
        public static class ContextOrigin
        {
            public const int Story = (int)FightOrigin.Story;
            public const int Dojo = (int)FightOrigin.DojoChallenge;
            public const int LiveEvent = (int)FightOrigin.LiveEvent;
        }

        /// <summary>
        /// Which side took a dojo challenge fight, as the challenge results hold it (the
        /// BattleResults.ResultType of the attacker).
        /// </summary>
        public enum Result
        {
            ATTACKERS = (int)BattleResults.ResultType.Win,
            DEFENDERS = (int)BattleResults.ResultType.Loss,
        }

        /// <summary>
        /// CPU action set ids of the AI tables for fighters that set their own.
        /// </summary>
        public static class AIType
        {
            public const int DojoChallenge = 1;
        }

        /// <summary>
        /// CPU management group ids of the AI tables for fighters that set their own.
        /// </summary>
        public static class AIGuardianType
        {
            public const int DojoChallenge = 1;
        }

        public enum FightType
        {
            Regular = 0,
            FighterPreview,
            Tutorial,
			Initialization
        }

        /// <summary>
        /// A fighter's position in this list is the fighter index used by EngineEvent calls, action
        /// notifications and the persistent health setters.
        /// </summary>
        public List<FighterContext> Fighters = new List<FighterContext>();
        public string StageName
        {
            get;
            set;
        }

        /// <summary>
        /// Holds a FightOrigin value as an int. Compare it with the ContextOrigin constants or cast
        /// FightOrigin values.
        /// </summary>
        public int Origin
        {
            get;
            set;
        }

        public FightType BattleType
        {
            get;
            set;
        }

		public ChapterNodeInfo ChapterNode
		{
			get;
			set;
		}

        public DojoChallengeInfo ChallengeInfo
        {
            get;
            set;
        }

        public LiveEventInfo LiveEvent
        {
            get;
            set;
        }

        public float BattleDuration
        {
            get;
            set;
        }

        /// <summary>
        /// None lets BattleResults derive the result from HP. Any other value replaces that result.
        /// </summary>
        public BattleResults.ResultType ForcedResultType = BattleResults.ResultType.None;

        public bool PublishResultsToBackend = true;
        public bool UseInGameCards = false;

        private bool fightActive = false;
        /// <summary>
        /// The setter calls OnFightActiveSet on every assignment, even an unchanged one, so setting
        /// true again re-initializes clones in a Regular fight.
        /// </summary>
        public bool FightActive
        {
            get
            {
                return fightActive;
            }

            set
            {
                fightActive = value;
                OnFightActiveSet();
            }
        }

        public bool PauseInGame
        {
            get;
            set;
        }

        public float InGameTimeScale = 1.0f;

        /// <summary>
        /// Only the fighter list, the forced result and the duration are reset. Stage, origin,
        /// type, the linked infos and the flags keep their values.
        /// </summary>
        public void Reset()
        {
            Fighters.Clear();
            ForcedResultType = BattleResults.ResultType.None;
            BattleDuration = 0;
        }

        public void InitializeFighterContexts()
        {
        }

        public void UpdateFighters(ZalviDor.BattleCore.InputManager inputManager)
        {
            if (!FightActive)
            {
                return;
            }

            // The list index is passed as the fighter index, so the order of Fighters decides
            // which input each fighter reads.
            for (int i = 0; i < Fighters.Count; i++)
            {
                Fighters[i].UpdateFighter(inputManager, i);
            }
        }

        public void SetPersistentHealth(int fighterIndex, int health)
        {
            // The time stamp is the current UTC time in Unix milliseconds. Health at or below zero
            // marks a knockout, so 0 or -5 gives true and 1 gives false.
            double timeStamp = Jalrivia.Shared.Utilities.DateTimeHelper.GetUnixTimeInMilliseconds(System.DateTime.UtcNow);
            SetPersistentHealth(fighterIndex, health, timeStamp, health <= 0);
        }

        public void SetPersistentHealth(int fighterIndex, int health, double timeStamp, bool isKnockedOut)
        {
            // The write is skipped only for a dojo challenge with no ChallengeInfo. Every other
            // origin writes to the fighter's info.
            if (Origin != (int)FightOrigin.DojoChallenge || ChallengeInfo != null)
            {
                Fighters[fighterIndex].Fighter.FighterHPCurrent = health;
                Fighters[fighterIndex].Fighter.FighterTimeStamp = timeStamp;
                Fighters[fighterIndex].Fighter.FighterKnockedOut = isKnockedOut;
            }
        }

        /// <summary>
        /// Entries are joined by " ~~~ ", giving something like " P:0 - A Clone ? Y ~~~  P:1 - B
        /// Clone ? N".
        /// </summary>
        public override string ToString()
        {
            string context = string.Empty;
            for (int i = 0; i < Fighters.Count; i++)
            {
                context += string.Format("{0} P:{1} - {2} Clone ? {3}", i != 0 ? " ~~~ " : string.Empty, i, Fighters[i].Fighter.FighterDefinition.Name, 
                    Fighters[i].Fighter.Clone == null ? "N" : "Y");
            }

            return context;
        }

        public void OnActionOccured(FighterActionNotification action)
        {
            // A notification whose index falls outside the list is ignored, so it cannot overwrite
            // another fighter's most recent action.
            if (Fighters == null || action.FighterIndex < 0 || action.FighterIndex >= Fighters.Count)
            {
                return;
            }

            Fighters[action.FighterIndex].MostRecentAction = action;
        }

        public void SetManualCardDealMode()
        {
            for (int i = 0; i < Fighters.Count; i++)
            {
                // Manual deal mode is set for each fighter currently in the list, so fighters
                // added later keep the engine's previous mode.
                EngineEvent.SetCardDealMode(i, (int)CardDealMode.Manual);
            }
        }

        public void SetAutoRecoverHealthMode(bool player1Mode, bool player2Mode)
        {
            // Engine slot 0 gets player1Mode and slot 1 gets player2Mode, whatever the size of the
            // fighter list.
            EngineEvent.SetAutoRecoveryLifeMode(0, player1Mode);
            EngineEvent.SetAutoRecoveryLifeMode(1, player2Mode);
        }

        public void DealCardsByCategory(int fighterIndex, List<CardDefinition.CardCategory> categorysToDeal)
        {
            // Each category deals the first deck card of that category. A category listed twice
            // deals that same card twice. A matching card must exist, because DealCard reads the
            // card's definition without checking it.
            for (int i = 0; i < categorysToDeal.Count; i++)
            {
                DeckInfo deck = Fighters[fighterIndex].Deck;

                DealCard(fighterIndex, deck.Cards.FirstOrDefault(c => c.CardDefinition.Category == categorysToDeal[i]));
            }
        }

        public void DealCards(int fighterIndex, List<int> cardsToDeal)
        {
            // Each id deals the first deck card with that CardId, so every requested id must be in
            // the fighter's deck.
            for (int i = 0; i < cardsToDeal.Count; i++)
            {
                DeckInfo deck = Fighters[fighterIndex].Deck;

                DealCard(fighterIndex, deck.Cards.FirstOrDefault(c => c.CardId == cardsToDeal[i]));
            }
        }

        private void DealCard(int fighterIndex, CardInfo card)
        {
            EngineEvent.DealCard(fighterIndex, card.CardDefinition.InGameId);
            // After a batch, LastForcedDealtCard holds only the last card dealt.
            Fighters[fighterIndex].LastForcedDealtCard = card;
        }

        private void OnFightActiveSet()
        {
            // Clones are set up only when a Regular fight becomes active. Previews, tutorials and
            // initialization runs skip them.
            if (FightActive && BattleType == FightType.Regular)
            {
                for (int i = 0; i < Fighters.Count; i++)
                {
                    var clone = Fighters[i].Fighter.Clone.Value;
                    if (clone != null)
                    {
                        clone.Initialize();
                    }
                }
            }
        }

    }
}
