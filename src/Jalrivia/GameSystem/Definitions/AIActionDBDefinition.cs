/*
 * Copies one AI action row from its data-access object into public integer fields, one to one by
 * name, with no conversion, range check or default value.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.DataAccess.DAL;
using UnityEngine;

namespace Jalrivia.GameSystem.Definitions
{
    public class AIActionDBDefinition
    {
        public int id;
        public int action_set_id;
        public int action_group_id;
        public int action_type;
        public int character_id;
        public int guard_cancel;
        public int having_command_id;
        public int frame_length;
        public int odds;

        /// <summary>
        /// Values are copied once, at construction; changing the data-access object afterwards does
        /// not update these integer fields.
        /// </summary>
        public AIActionDBDefinition(AIActionDB_DAL dal)
        {
            this.id = dal.id;
            this.action_set_id = dal.action_set_id;
            this.action_group_id = dal.action_group_id;
            this.action_type = dal.action_type;
            this.character_id = dal.character_id;
            this.guard_cancel = dal.guard_cancel;
            this.having_command_id = dal.having_command_id;
            this.frame_length = dal.frame_length;
            this.odds = dal.odds;
        }
    }
}
