/*
 * Turns a Level_DAL row into a player level entry: its id, value, minimum XP and the features that
 * unlock at it. Feature names are parsed into the nested eLevelLockedFeature enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
    public class LevelDefinition
    {
        public enum eLevelLockedFeature
        {
            None = 0,
            MissionMode,
            LiveEvents,
            DojoChallenge,
            DojoDefense,
            Inbox,
            ChapterAbandon,
            Decks,
            NumLevelLocks
        }

        public int Id { get; set; }
        public int Value { get; set; }
        public int XPMin { get; set; }
        public List<eLevelLockedFeature> UnlockedFeatureArray { get; set; }

        public LevelDefinition(Level_DAL dal)
        {
            Id = dal._id;
            Value = dal.value;
            XPMin = dal.xpMin;

            try
            {
                // Example: ["Inbox", "Decks"] gives [Inbox, Decks]. If any name fails to parse, or
                // the column is null, the exception is caught before the assignment.
                // UnlockedFeatureArray then stays null rather than holding a partial list.
                UnlockedFeatureArray =
                    dal.unlockedFeatureArray.Select(f => (eLevelLockedFeature)Enum.Parse(typeof(eLevelLockedFeature), f))
                       .ToList();
            }
            catch (Exception ex)
            {
                D.Error(string.Format("Unable to parse locked feature name for level unlock: {0}", ex.Message));
            }
        }
    }
}
