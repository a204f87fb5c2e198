/*
 * Models one story act as a lockable node that owns its chapters. The chapters are built from the
 * game data store's chapter map and grouped both by difficulty id and by chapter index.
 * ResolveDefinitions refreshes the act's definition from a data store and passes the store down to
 * each chapter. Unlocking the act unlocks its first chapter. When a child chapter completes, its
 * next chapters are unlocked, and a next-chapter id not found in this act completes the act and
 * raises ActCompleteEvent. Completion percentages and difficulty availability are computed per
 * difficulty group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class ActInfo : LockableInfoBase
    {
        public event Action<ActInfo> ActCompleteEvent;

        public ActInfo(ActDefinition definition)
        {
            Id = definition.Id;
            Definition = definition;
            Completed = false;
            Locked = true;
            Chapters = new List<ChapterInfo>();
            ChaptersByDifficulty = new Dictionary<int, List<ChapterInfo>>();
            ChaptersByIndex = new Dictionary<int, List<ChapterInfo>>();

            // Chapters keep the order in which the chapter map enumerates them, and Unlock opens
            // Chapters[0], so that order decides the starting chapter.
            List<ChapterDefinition> chapters = (from n in GameDataStore.Instance.ChapterMap.Values
                                                where n.ActId == Id
                                                select n).ToList<ChapterDefinition>();

            for (int i = 0; i < chapters.Count; i++)
            {
                var chapter = new ChapterInfo(chapters[i]);
                Chapters.Add(chapter);

                int diffId = chapter.Definition.ChapterDifficultyId;
                // A group is created the first time its difficulty id appears, so each group's
                // list follows the order of Chapters.
                if (!ChaptersByDifficulty.ContainsKey(diffId))
                {
                    ChaptersByDifficulty.Add(diffId, new List<ChapterInfo>());
                }
                ChaptersByDifficulty[diffId].Add(chapter);

                int nextIndex = chapter.Definition.Index;
                if (!ChaptersByIndex.ContainsKey(nextIndex))
                {
                    ChaptersByIndex.Add(nextIndex, new List<ChapterInfo>());
                }
                ChaptersByIndex[nextIndex].Add(chapter);
            }
        }

        public int Id { get; set; }
        public List<ChapterInfo> Chapters { get; set; }

        public ActDefinition Definition { get; set; }

        public Dictionary<int, List<ChapterInfo>> ChaptersByDifficulty { get; private set; }

        public Dictionary<int, List<ChapterInfo>> ChaptersByIndex { get; private set; }

        public List<List<ChapterInfo>> ChaptersByDifficultyAsList
        {
            get
            {
                // This builds a new list on each call, with groups in the dictionary's enumeration
                // order rather than looked up by key. The difficulty methods below index into it
                // by enum value, so group position has to line up with difficulty.
                return ChaptersByDifficulty.Values.ToList();
            }
        }

        public List<List<ChapterInfo>> ChaptersByIndexAsList
        {
            get
            {
                return ChaptersByIndex.Values.ToList();
            }
        }

        public void ResolveDefinitions(GameDataStore gds, IList<FighterInfo> userFighters)
        {
            ActDefinition definition = null;
            // When the definition is missing, the error is logged, the previous Definition stays
            // in place, and the chapters are still resolved.
            if (gds.ActMap.TryGetValue(Id, out definition))
            {
                Definition = definition;
            }
            else
            {
                D.Error(string.Format("Couldn't find definition in metadata for act with Id {0}", Id));
            }

            // Every chapter gets this act as its Owner and receives the same store and fighter
            // list.
            for (int i = 0; i < Chapters.Count; i++)
            {
                Chapters[i].Owner = this;
                Chapters[i].ResolveDefinitions(gds, userFighters);
            }
        }

        public void RemoveListeners()
        {
            ActCompleteEvent = null;
        }

        public Sprite GetImage()
        {
            Sprite image = UIResourceService.Instance.GetItemImage(Definition.ImageName);
            if (image == null)
            {
                D.Warn(string.Format("Unable to load act image {0}", Definition.ImageName));
            }
            return image;
        }

        public float CompletePct(StoryDifficultyDefinition.eDifficultyType difficultyType)
        {
            // This indexes by position, so an enum value past the number of groups throws. The
            // result is the plain average of each chapter's percentage: chapters at 1, 0.5 and 0
            // give 0.5. An empty group returns 0.
            List<ChapterInfo> chaptersByDifficulty = ChaptersByDifficultyAsList[(int)difficultyType];
            int total = chaptersByDifficulty.Count;
            if (total == 0)
            {
                return 0;
            }
            float sum = 0;
            for (int i = 0; i < chaptersByDifficulty.Count; i++)
            {
                ChapterInfo chapter = chaptersByDifficulty[i];
                sum += chapter.CompletePct();
            }

            return sum / total;
        }

        public void NumCompleteByDifficulty(StoryDifficultyDefinition.eDifficultyType difficultyType, out int numComplete, out int total)
        {
            // total always ends equal to the group's chapter count, and both outputs are zero for
            // an empty group.
            numComplete = 0;
            total = 0;

            List<ChapterInfo> chaptersByDifficulty = ChaptersByDifficultyAsList[(int)difficultyType];
            for (int i = 0; i < chaptersByDifficulty.Count; i++)
            {
                ChapterInfo chapter = chaptersByDifficulty[i];
                total++;
                if (chapter.Completed)
                {
                    numComplete++;
                }
            }
        }

        public bool IsDifficultyAvailable(StoryDifficultyDefinition.eDifficultyType difficultyType)
        {
            // Easy is always available. Any other difficulty needs every chapter in the group one
            // position lower to report WasPreviouslyCompleted; for example, Hard checks the group
            // at index 1. An empty lower group passes, because 0 >= 0 is true.
            if (difficultyType == StoryDifficultyDefinition.eDifficultyType.Easy)
            {
                return true;
            }

            List<ChapterInfo> prevChapters = ChaptersByDifficultyAsList[(int)difficultyType - 1];
            int numChapters = prevChapters.Count;
            int numCompleted = 0;
            for (int i = 0; i < numChapters; ++i)
            {
                if (prevChapters[i].WasPreviouslyCompleted())
                {
                    ++numCompleted;
                }
            }

            return numCompleted >= numChapters;
        }

        public override void SetComplete(bool complete, bool setChaptersComplete = false)
        {
            base.SetComplete(complete, setChaptersComplete);
            // Chapters are updated only when asked, and the same flag is passed down to them.
            if (setChaptersComplete)
            {
                for (int i = 0; i < Chapters.Count; i++)
                {
                    Chapters[i].SetComplete(complete, setChaptersComplete);
                }
            }
        }

        public override void Unlock()
        {
            base.Unlock();
            // An act with no chapters unlocks only itself.
            if (Chapters.Count > 0)
            {
                Chapters[0].Unlock();
            }
        }

        protected override void NotifyChildComplete(LockableInfoBase child)
        {
            // The child is cast without a check, so it must be a ChapterInfo. The outer loop runs
            // once per listed next id. Each id that is found unlocks every matching chapter. Each
            // id that is not found marks the act complete and fires the event. A chapter with no
            // next ids therefore does neither, and two missing ids fire the event twice.
            ChapterInfo childChapter = child as ChapterInfo;
            List<int> nextChapters = childChapter.Definition.NextChapters;
            for (int i = 0; i < nextChapters.Count; ++i)
            {
                bool nextChapterFound = false;
                for (int j = 0; j < Chapters.Count; j++)
                {
                    ChapterInfo chapter = Chapters[j];
                    if (chapter.Definition.Id == nextChapters[i])
                    {
                        nextChapterFound = true;
                        chapter.Unlock();
                    }
                }

                if (!nextChapterFound)
                {
                    SetComplete(true);
                    if (ActCompleteEvent != null)
                    {
                        ActCompleteEvent(this);
                    }
                }
            }
        }
    }
}
