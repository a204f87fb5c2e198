using System;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.DataAccess;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
    // general note for all of these _DAL objects
    // ID has to be lowercase, capitalized it will cause issues later on in DataAccessHelpers and stuff since JSON items are serialized based on member name
    [Serializable]
    public class AIActionDB_DAL : DALObject
    {
		// NO_TRANSLATE_START
		public String GOOGLEFU_ID; // columns that are not used, can be commented in order to save memory/object size
        public int id; // column names of the Google sheets. Lowercase is REQUIRED
        public int action_set_id;
        public int action_group_id;
        public int action_type;
        public int character_id;
        public int guard_cancel;
        public int having_command_id;
        public int frame_length;
        public int odds;
		// NO_TRANSLATE_END

		object DALObject.Instantiate()
        {
            return Instantiate();
        }

        /// <summary>
        /// The explicit interface members return the id boxed as object. The public Id and
        /// Instantiate below give the typed versions.
        /// </summary>
        object DALObject.Id()
        {
            return id;
        }

        public int Id()
        {
            return id;
        }

        /// <summary>
        /// Each call builds a new definition from this row; nothing is cached.
        /// </summary>
        public AIActionDBDefinition Instantiate()
        {
            return new AIActionDBDefinition(this);
        }
    }
    /// <summary>
    /// This follows the same pattern as AIActionDB_DAL. Field names must match the sheet columns
    /// exactly.
    /// </summary>
    [Serializable]
    public class AICommandDB_DAL : DALObject
    {
		// NO_TRANSLATE_START
		public String GOOGLEFU_ID; // columns that are not used, can be commented in order to save memory/object size
        public int id; // column names of the Google sheets. Lowercase is REQUIRED
        public int command;
        public int waza_type;
		// NO_TRANSLATE_END

		object DALObject.Instantiate()
        {
            return Instantiate();
        }

        object DALObject.Id()
        {
            return id;
        }

        public int Id()
        {
            return id;
        }

        public AICommandDBDefinition Instantiate()
        {
            return new AICommandDBDefinition(this);
        }
    }
}
