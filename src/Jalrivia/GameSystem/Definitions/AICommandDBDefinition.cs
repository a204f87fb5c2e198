/*
 * Copies one AI command row's id, command and waza_type integers from its data-access object,
 * unchanged.
 */
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class AICommandDBDefinition
    {
        public int id;
        public int command;
        public int waza_type;

        public AICommandDBDefinition(AICommandDB_DAL dal)
        {
            this.id = dal.id;
            this.command = dal.command;
            this.waza_type = dal.waza_type;
        }
    }
}
