using System.Collections.Generic;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using System.Linq;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Holds the story acts. When an act completes, the next one is unlocked and becomes active.
    /// </summary>
    public class StoryInfo
    {
        public StoryInfo()
        {
        }

        #region Properties
        public bool StoryActive {get;set;}
        public List<ActInfo> Acts {get;set;}
        public ActInfo ActiveAct {get;set;}
        public List<List<ChapterInfo>> ActiveChaptersByIndex { get; private set; }
        #endregion

        public static int NumAttackersForChapter
        {
            get
            {
                // The float constant is truncated toward zero, so a value of 3.9 gives 3 fighters.
                return (int)GameDataStore.Instance.ConstantsFloatMap["STORY_NUM_USER_FIGHTERS_PER_CHAPTER"].Value;
            }
        }


        public void ResolveDefinitions(IList<FighterInfo> fighters)
        {
            GameDataStore gameDataStore = GameDataStore.Instance;
            for (int i = 0; i < Acts.Count; i++)
            {
                // RemoveListeners is called before subscribing so that repeated calls keep one
                // handler per act, as long as it drops ActCompleteEvent subscribers.
                Acts[i].RemoveListeners();
                Acts[i].ActCompleteEvent += StoryInfo_ActCompleteEvent;
                Acts[i].ResolveDefinitions(gameDataStore, fighters);
            }
        }

        /// <summary>
        /// Marks every act incomplete, then unlocks only the first. ActiveAct is left as it was.
        /// </summary>
        public void LockAll()
        {
            for (int i = 0; i < Acts.Count; i++)
            {
                Acts[i].SetComplete(false, true);
            }

            if (Acts.Count > 0)
            {
                Acts[0].Unlock();
            }
        }

        /// <summary>
        /// Builds the act and chapter info from StoryActDefinition.
        /// </summary>
        public void BuildFromActDefinitions(List<ActDefinition> actDefinitions)
        {
            // Replaces Acts. With an empty definition list, ActiveAct and ActiveChaptersByIndex
            // keep their old values.
            Acts = new List<ActInfo>();

            //For each act definition, create the act info linked to definitions.
            for (int i = 0; i < actDefinitions.Count; i++)
            {
                ActInfo actInfo = new ActInfo(actDefinitions[i]);
                Acts.Add(actInfo);
            }

            //Unlock the first act, active the first act.
            if (Acts.Count > 0)
            {
                Acts[0].Unlock();
                SetActiveAct(Acts[0]);
            }
        }

        /// <summary>
        /// Sets the status of a specific act.
        /// </summary>
        public void SetActiveAct(ActInfo activeAct)
        {
            // activeAct must be non-null, because its chapters are read right away.
            ActiveAct = activeAct;
            ActiveChaptersByIndex = activeAct.ChaptersByIndexAsList;
        }

        /// <summary>
        /// Event fired when any of the acts is completed. We use that event to move on to the next act.
        /// There is a 1:1 between act definitions and act infos, so we can get the linked one and move on to the
        /// next one.
        /// </summary>
        private void StoryInfo_ActCompleteEvent(ActInfo completed)
        {
            int nextIndex = Acts.IndexOf(completed);
            nextIndex++;
            // When the last act completes, nothing further is unlocked and ActiveAct stays on it.
            if (nextIndex < Acts.Count)
            {
                Acts[nextIndex].Unlock();
                SetActiveAct(Acts[nextIndex]);
            }
        }
    }
}
