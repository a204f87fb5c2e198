/*
 * Maps a story difficulty data record to an id and a difficulty type, and looks definitions up by
 * id in the game data store.
 */
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
    using StoryDifficulty_DAL = Jalrivia.GameSystem.DataAccess.DAL.StoryDifficulty_DAL;

    public class StoryDifficultyDefinition
    {
        public enum eDifficultyType
        {
            Easy,
            Medium,
            Hard,
            Iron,
            NumDifficultyTypes
        }

        public StoryDifficultyDefinition(StoryDifficulty_DAL dal)
        {
            Id = dal.id;
            // Names that are not defined in the enum fall back to Easy instead of throwing.
            // IsDefined compares case-sensitively, so a name with different casing also becomes
            // Easy.
            DifficultyType = System.Enum.IsDefined(typeof(eDifficultyType), dal.name) ? (eDifficultyType)System.Enum.Parse(typeof(eDifficultyType), dal.name) : eDifficultyType.Easy;
        }

        public int                          Id                  { get; set; }
        public eDifficultyType              DifficultyType      { get; set; }
        /// <summary>
        /// This returns null when the id is not in the store's map.
        /// </summary>
        public static StoryDifficultyDefinition GetDefinitionFromId(int difficultyId)
        {
            StoryDifficultyDefinition def = null;
            if (GameDataStore.Instance.StoryDifficultyMap.TryGetValue(difficultyId, out def))
            {
                return def;
            }
            return null;
        }
    }
}
