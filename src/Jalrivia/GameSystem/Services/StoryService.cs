/*
 * Holds the player's story progress (acts, chapters and nodes) and keeps it in step with the
 * backend and with battles. SyncStory rebuilds the whole story from act metadata, then overlays
 * the saved record, and either restores the saved active chapter or picks one with
 * CalculateActive. Chapter play goes through the attack service under the Story fight origin:
 * BeginChapter sets and locks the team, and UpdateFromResults clears it when a chapter ends.
 * Battle results arrive through a message subscribed in Initialize and removed in OnDestroy, and
 * they mark the fought node complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.MSV.AttackingSystem;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.CodeUtilities;
using Jalrivia.Shared.EventSystem;
using ZalviDor.Common;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Services
{
    public class StoryService : BaseMonoBehaviour
    {
        private static StoryService instance;
        private ChapterInfo activeChapter;
        private AttackService attackService;

        /// <summary>
        /// Resolved lazily from the ServiceLocator. Unlike SocialService.Instance, a failed lookup
        /// is not caught here.
        /// </summary>
        public static StoryService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<StoryService>();
                }

                return instance;
            }
        }

        public StoryInfo Story { get; set; }

        public ChapterInfo ActiveChapter
        {
            get { return activeChapter; }
            set { activeChapter = value; }
        }

        public ActInfo ActiveAct
        {
            get { return Story == null ? null : Story.ActiveAct; }
        }

        /// <summary>
        /// Returns 0 when no GameDataStore exists; otherwise it returns the number of entries in
        /// the story difficulty map.
        /// </summary>
        public static int NumStoryDifficultyLevels
        {
            get { return GameDataStore.Instance == null ? 0 : GameDataStore.Instance.StoryDifficultyMap.Count; }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener<BattleContext, BattleResults>(
                "MatchResultsPublishedMsg",
                OnMatchResultsPublished
            );
        }

        /// <summary>
        /// Subscribes to published match results. OnDestroy removes the same listener, so the two
        /// stay paired. playerInfo is not used here.
        /// </summary>
        public void Initialize(PlayerInfo playerInfo)
        {
            Messenger.AddListener<BattleContext, BattleResults>(
                "MatchResultsPublishedMsg",
                OnMatchResultsPublished
            );

            attackService = AttackService.Instance;
        }

        private void OnMatchResultsPublished(BattleContext context, BattleResults results)
        {
            ResultsPublished(results);
        }

        /// <summary>
        /// Expects Story to be set already. Marks it active and locks all of its content.
        /// </summary>
        public void ActivateStory()
        {
            Story.StoryActive = true;
            Story.LockAll();
        }

        /// <summary>
        /// Create a new Story, and build it from what we have in metadata
        /// </summary>
        /// <param name="playerInfo"></param>
        /// <param name="fighters"></param>
        public void GenerateStoryFromMetadata(PlayerInfo playerInfo, IList<FighterInfo> fighters)
        {
            // Always replaces any existing story, so all progress is rebuilt from metadata. Acts
            // come in the order of the ActMap values.
            Story = new StoryInfo();

            Story.BuildFromActDefinitions(GameDataStore.Instance.ActMap.Values.ToList());
            Story.ResolveDefinitions(fighters);

            ActivateStory();
        }

        /// <summary>
        /// Rebuilds from metadata first, then applies the backend JSON on top. A null record leaves
        /// the fresh, locked story as it is, with no active chapter chosen.
        /// </summary>
        public void SyncStory(PlayerInfo playerInfo, string jsonString)
        {
            GenerateStoryFromMetadata(playerInfo, playerInfo.Fighters);
            var storyBe = JsonConvert.DeserializeObject<StoryBe> (jsonString);

            if (storyBe == null)
            {
                return;
            }

            Dictionary<int, ChapterBe> chaptersToSync = storyBe.chapters;
            bool hasActive = false;

            foreach (var act in Story.Acts)
            {
                foreach (var chapter in act.Chapters)
                {
                    // Chapters with no saved record keep the state they got from metadata.
                    if (!chaptersToSync.ContainsKey(chapter.Id))
                    {
                        continue;
                    }

                    var record = chaptersToSync[chapter.Id];
                    var bossNode = chapter.BossNode;
                    // A saved boss node marks the whole chapter complete, with arguments true and
                    // false.
                    if (record.nodes.Contains(bossNode.Definition.Id))
                    {
                        chapter.SetComplete(true, false);
                    }

                    foreach (var node in chapter.Nodes)
                    {
                        if (record.nodes.Contains(node.Id))
                        {
                            // Every node in the saved list is flagged as done in an earlier
                            // session. Only nodes on currentPath of the saved active chapter are
                            // actually set complete.
                            node.WasCompletedInPreviousSession = true;
                        }

                        if (storyBe.currentPath != null
                            && chapter.Id == storyBe.activeChapter
                            && storyBe.currentPath.Contains(node.Id)
                        )
                        {
                            node.SetComplete(true);
                        }
                    }

                    if (storyBe.activeChapter == chapter.Id)
                    {
                        hasActive = true;
                        Story.SetActiveAct(act);
                        ActiveChapter = chapter;

                        // Takes the depth of the last node in list order that is unlocked and not
                        // completed; with none it stays 0. Example: open nodes at depths 1 and 2
                        // give 2.
                        int lastCompletedDepth = 0;
                        foreach (var ccn in ActiveChapter.Nodes)
                        {
                            if (!ccn.Locked && !ccn.Completed)
                                lastCompletedDepth = ccn.Definition.Depth;
                            else
                                continue;
                        }

                        ActiveChapter.ActiveDepth = lastCompletedDepth;
                    }
                }
            }

            // Falls back to choosing an act and chapter only when the record named no active
            // chapter, or named one that does not exist.
            if (!hasActive)
            {
                CalculateActive();
            }
        }

        /// <summary>
        /// Picks the first act that is unlocked and not completed. If there is none, it unlocks and
        /// uses the first act, and it logs an error only when there are no acts at all.
        /// </summary>
        private void CalculateActive()
        {
            bool activeActFound = false;
            for (int i = 0; i < Story.Acts.Count; i++)
            {
                if (!Story.Acts[i].Locked && !Story.Acts[i].Completed)
                {
                    Story.SetActiveAct(Story.Acts[i]);
                    activeActFound = true;
                    break;
                }
            }

            if (!activeActFound && Story.Acts.Count > 0)
            {
                Story.Acts[0].Unlock();
                Story.SetActiveAct(Story.Acts[0]);
                activeActFound = true;
            }

            if (!activeActFound)
            {
                D.Error("No active act found");
                return;
            }

            var chaptersByDifficulty = Story.ActiveAct.ChaptersByDifficulty;
            bool activeChapterFound = false;
            for (int i = 0; i < chaptersByDifficulty.Count; i++)
            {
                var chaptersForDifficulty = chaptersByDifficulty[i];
                for (int j = 0; j < chaptersForDifficulty.Count; j++)
                {
                    // Every chapter of the act has its active depth reset to 0. Only the first
                    // unlocked, uncompleted chapter, taken in difficulty order, becomes active.
                    chaptersForDifficulty[j].ActiveDepth = 0;
                    if (!activeChapterFound)
                    {
                        if (!chaptersForDifficulty[j].Locked && !chaptersForDifficulty[j].Completed)
                        {
                            activeChapterFound = true;
                            ActiveChapter = chaptersForDifficulty[j];
                        }
                    }
                }
            }

            if (activeChapterFound)
            {
                // Uses the same depth rule as SyncStory: the depth of the last open node in the
                // active chapter.
                int lastCompletedDepth = 0;
                for (int i = 0; i < ActiveChapter.Nodes.Count; i++)
                {
                    ChapterNodeInfo ccn = ActiveChapter.Nodes[i];
                    if (!ccn.Locked && !ccn.Completed)
                        lastCompletedDepth = ccn.Definition.Depth;
                    else
                        continue;
                }

                ActiveChapter.ActiveDepth = lastCompletedDepth;
            }
        }

        /// <summary>
        /// Sets the attackers before locking them, because LockTeam locks whatever the attack
        /// service holds for the Story origin. The chapter is reset and its fighters healed only
        /// after the lock succeeds.
        /// </summary>
        public void BeginChapter(List<FighterInfo> attackers, ChapterInfo chapterToActivate, Action OnSuccess, Action<string> OnFail)
        {
            SetAttackers(attackers);
            LockTeam(
                chapterToActivate,
                () =>
                {
                    // Lock and activate the chapter, and set its active depth to 0
                    chapterToActivate.Lock();
                    chapterToActivate.Unlock();
                    chapterToActivate.ActiveDepth = 0;

                    // Reset fighters health
                    foreach (ChapterNodeInfo ccn in chapterToActivate.Nodes)
                    {
                        ccn.FighterInfo.ResetHealth();
                    }

                    OnSuccess.Invoke();
                },
                OnFail
            );
        }

        public List<FighterInfo> GetAttackers()
        {
            return attackService.GetAttackers(BattleContext.FightOrigin.Story);
        }

        public void SetAttackers(List<FighterInfo> fighters)
        {
            attackService.SetAttackers(BattleContext.FightOrigin.Story, fighters);
        }

        /// <summary>
        /// ActiveChapter changes only once the attack service confirms the lock; on failure the
        /// previous chapter stays active.
        /// </summary>
        public void LockTeam(ChapterInfo chapterToActivate, Action OnSuccess, Action<string> OnFail)
        {
            attackService.LockAttackers(BattleContext.FightOrigin.Story, () =>
            {
                ActiveChapter = chapterToActivate;
                OnSuccess.Invoke();
            }, OnFail);
        }

        /// <summary>
        /// After the attackers are cleared, the friend cache is dropped, so the next GetFriends
        /// fetches the list and its cooldown ends again instead of serving the cached copy.
        /// </summary>
        public void ClearAttackers(Action OnSuccess, Action<string> OnFail)
        {
            attackService.ClearAttackers(BattleContext.FightOrigin.Story, () =>
            {
                SocialService.Instance.InvalidateCachedFriends();
                OnSuccess.Invoke();
            }, OnFail);
        }

        /// <summary>
        /// Clears the team only when the chapter is completed. The analytics event is sent only if
        /// clearing succeeds, and clearing errors are ignored.
        /// </summary>
        public void UpdateFromResults(StoryArbitrateResponse backendResults, bool completed)
        {
            // If we won or lost, clear the team, removing them from the slot
            if (completed)
            {
                ClearAttackers(() =>
                {
                    Analytics.ClydeEventBuilder.ModeEndSendEventCLYDE(BattleContext.FightOrigin.Story, false);
                }, (error) => {});
            }

            if (ActiveChapter == null)
                return;
        }

        /// <summary>
        /// Returns the active chapter only while the attack service returns a non-null attacker
        /// list for Story; an empty list still counts.
        /// </summary>
        public ChapterInfo GetAttackerLockedChapter()
        {
            var attackers = GetAttackers() != null;
            return attackers && ActiveChapter != null ? ActiveChapter : null;
        }

        /// <summary>
        /// Moves ActiveAct to the next act, or to null after the last one. Example: with 3 acts,
        /// index 0 moves to Acts[1] and index 2 gives null. An act not in the list changes nothing.
        /// </summary>
        private void UnlockNextAct(ActInfo currentAct)
        {
            int currentIndex = Story.Acts.IndexOf(currentAct);
            if (currentIndex >= 0)
            {
                Story.ActiveAct = currentIndex >= Story.Acts.Count - 1 ? null : Story.Acts[++currentIndex];
            }
        }

        /// <summary>
        /// Ignores results with no chapter node, or when no chapter is active. A draw counts as a
        /// win, and a loss still calls SetComplete with false.
        /// </summary>
        private void ResultsPublished(BattleResults results)
        {
            if (results.Context == null || results.Context.ChapterNode == null || ActiveChapter == null)
                return;

            ChapterNodeInfo chapterNode = results.Context.ChapterNode;

            bool won = results.TypeOfResult == BattleResults.ResultType.Win
                || results.TypeOfResult == BattleResults.ResultType.Draw;

            chapterNode.SetComplete(won);
        }

        /// <summary>
        /// Backend story record. chapters is keyed by chapter id, and currentPath lists node ids in
        /// the active chapter.
        /// </summary>
        public class StoryBe
        {
            [JsonProperty("activeChapter")]
            public int activeChapter { get; set; }
            [JsonProperty("currentPath")]
            public List<int> currentPath { get; set; }
            [JsonProperty("chapters")]
            public Dictionary<int, ChapterBe> chapters { get; set; }
        }

        /// <summary>
        /// Saved state of one chapter. nodes holds the node ids that SyncStory treats as completed
        /// in an earlier session.
        /// </summary>
        public class ChapterBe
        {
            [JsonProperty("numberPlays")]
            public int numberPlays { get; set; }
            [JsonProperty("nodes")]
            public List<int> nodes { get; set; }
        }
    }
}
