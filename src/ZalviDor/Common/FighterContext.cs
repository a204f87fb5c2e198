/*
 * Holds one fighter's state for a battle: difficulty and AI settings, the battle core player
 * interface, and the input for each frame. Initialize runs first: it resets counters, creates the
 * clone service's input context and derives InGameDifficulty. SetInGameFighter then binds the
 * battle core interface and sizes that context's flag arrays. UpdateFighter runs every frame. It
 * reads input, drives the FighterClone's recording or playback, applies the input mask and tracks
 * the highest chain. Opponent points to the other fighter's context, which
 * InputContext.UpdateContext reads to fill in the opponent's flags.
 */
using System;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.DataAccess;
using ZalviDor.BattleCore;
using ZalviDor.ElbeTo;
using ZalviDor.GameSystem.FighterCloning;
using UnityEngine;
using CharacterInput = ZalviDor.BattleCore.CharacterInput;

namespace ZalviDor.Common
{
    public class FighterContext
    {
        /// <summary>
        /// Raised when InGameFighter is set to a non-null object; setting it to null removes every
        /// subscriber.
        /// </summary>
        public event Action<FighterContext> FighterSet;

        public string DisplayName = string.Empty;
        public float OutGameDifficultyNormalized;
        public int InGameDifficulty;
        /// <summary>
        /// Used as the AI action id unless AIActionOverride is zero or more.
        /// </summary>
        public int InGameCPUType = 1;
        public int InGameMaxChain;
        /// <summary>
        /// A value of -1 (any negative value) means no override; zero or more replaces the
        /// difficulty-based or CPU-type-based id.
        /// </summary>
        public int AIActionOverride = -1;
        public int AIManagementOverride = -1;

        public int FighterIndex { get; set; }
        public FighterContext Opponent { get; set; }
        public FighterInfo Fighter {get; set;}
        public DeckInfo Deck { get; set; }
        public CardInfo LastForcedDealtCard { get; set; }
        private GameObject inGameFighter;
        /// <summary>
        /// The setter calls OnFighterSet on every assignment, even when the same object is assigned
        /// again.
        /// </summary>
        public GameObject InGameFighter { get { return inGameFighter; } set { inGameFighter = value; OnFighterSet(); } }
        public BattleCorePlayerInterface BattleCoreInterface { get; private set; }
        public ZalviDor.BattleCore.Transform[] BattleCoreTransform { get; private set; }
        public CardInfo RequestedWaza { get; set; }
        public bool DisplayFighter { get; set; }

        public int FighterInitialHP { get; set; }
        public CharacterInput.KeyValueEnum ActiveInputMask { get; set; }
        public CharacterInput.KeyValueEnum ActiveInput { get; set; }
        public bool UseInputMask { get; set; }

        public FighterActionNotification MostRecentAction { get; set; }

        /// <summary>
        /// DisplayFighter becomes true on every assignment, including null.
        /// </summary>
        private void OnFighterSet()
        {
            DisplayFighter = true;
            if (inGameFighter == null)
            {
                // Handlers subscribed before a null assignment are lost and must subscribe again
                // before the next fighter is set.
                FighterSet = null;
            }
            else
            {
                if (FighterSet != null)
                    FighterSet(this);
            }
        }

        #region TEST_STUFF

        public void Initialize()
        {
            ActiveInputMask = CharacterInput.KeyValueEnum.NOT_DEFINED;
            InGameMaxChain = 0;
            UseInputMask = false;
            // Fighter must be assigned before Initialize is called.
            FighterInitialHP = Fighter.FighterHPCurrent;
            FighterClone cloneService = Fighter.Clone.Value;
            if(cloneService != null)
            {
                // The new context has null flag arrays until SetInGameFighter sizes them.
                cloneService.ActiveInputContext = new InputContext();
            }
            float maxInGameDifficulty = GameDataStore.Instance.ConstantsFloatMap["MAX_IN_GAME_AI_DIFFICULTY_LEVEL"].Value;
            float minInGameDifficulty = 1f;
            // Example with a maximum of 10: 0.35 gives 3.5, truncated to 3; 0.05 gives 0, clamped
            // to 1; 1.2 gives 12, clamped to 10.
            InGameDifficulty = Mathf.Clamp((int)(OutGameDifficultyNormalized * maxInGameDifficulty), (int)minInGameDifficulty, (int)maxInGameDifficulty);
        }

        public void SetInGameFighter(BattleCorePlayerInterface playerInterface)
        {
            BattleCoreInterface = playerInterface;
            BattleCoreTransform = BattleCoreMain.instance.getPlayerTransform(FighterIndex);
            FighterClone cloneService = Fighter.Clone.Value;
            if(cloneService != null)
            {
                // Both arrays take their size from this fighter's flag count; UpdateContext
                // reallocates them if the opponent's count differs.
                cloneService.ActiveInputContext.StateFlags = new bool[playerInterface.getFlagArray().Length];
                cloneService.ActiveInputContext.OpponentFlags = new bool[playerInterface.getFlagArray().Length];
            }
        }

        public void UpdateFighter(ZalviDor.BattleCore.InputManager inputManager, int fighterIndex)
        {
            if (MostRecentAction != null)
            {
                // Updates flags in the given notification
                MostRecentAction.UpdateAction();
            }
            // Captures the raw key level before clone playback or the mask can rewrite it.
            ActiveInput = (CharacterInput.KeyValueEnum)inputManager.GetKeyLevel(fighterIndex);
            FighterClone cloneService = Fighter.Clone.Value;
            if(cloneService != null && cloneService.ActiveInputContext != null)
            {
                cloneService.ActiveInputContext.UpdateContext(this, Opponent);
                switch (cloneService.Mode)
                {
                    case FighterClone.CloneMode.Record:
                        // Recording always samples player 0's key level, whatever fighterIndex is.
                        cloneService.UpdateInput(inputManager.GetKeyLevel(0));
                        break;
                    case FighterClone.CloneMode.Playback:
                        if (!cloneService.IsChainPlayingBack)
                        {
                            // The delay is (1 − normalized difficulty) × MaxChainSelectionDelay,
                            // so 0.75 with a maximum of 2 gives 0.5; higher difficulty means a
                            // shorter wait.
                            cloneService.AttempSelectChain((1f - OutGameDifficultyNormalized) * FighterCloningService.Instance.MaxChainSelectionDelay);
                        }
                        // The CPU's own input is turned off while a recorded chain plays, so the
                        // chain's keys written by SetKeyLevel take its place.
                        BattleCoreInterface.setCpuPlayerInputValid(!cloneService.IsChainPlayingBack);
                        if (cloneService.IsChainPlayingBack)
                        {
                            inputManager.SetKeyLevel(cloneService.GetInput(), fighterIndex);
                        }
                        break;
                    default:
                        break;
                }
            }

            // The mask is applied after playback, so it also filters clone input; any key bit
            // outside ActiveInputMask is cleared.
            if (UseInputMask)
            {
                uint keyLevel = inputManager.GetKeyLevel(fighterIndex);
                inputManager.SetKeyLevel(keyLevel & (uint)ActiveInputMask, fighterIndex);
            }

            // Keeps the highest chain count reached since Initialize reset it to 0.
            int currentChain = BattleCoreInterface.getChainNum();
            if (currentChain > InGameMaxChain)
                InGameMaxChain = currentChain;
        }

        public void ForceAIBehaviour(int aiManagementId, int aiActionId)
        {
            BattleCoreInterface.ChangeAI(aiManagementId, aiActionId);
        }

        public int GetAIManagementId()
        {
            // With the override at -1 and InGameDifficulty 4, the result is 4; with the override
            // at 2, the result is 2.
            return AIManagementOverride < 0 ? InGameDifficulty : AIManagementOverride;
        }

        public int GetAIActionId()
        {
            return AIActionOverride < 0 ? InGameCPUType : AIActionOverride;
        }
        #endregion TEST_STUFF
    }
}
