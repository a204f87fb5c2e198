/*
 * Holds a masteries template from a MasteriesTemplate_DAL row: an id, a name and a list of mastery
 * ids kept as strings.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class MasteriesTemplateDefinition
    {
        public int Id;
        public string Name;
        public int FighterId;
        public List<string> MasteryIds;

        public MasteriesTemplateDefinition(MasteriesTemplate_DAL dal)
        {
            Id = dal._id;
            Name = dal.name;
            MasteryIds = dal.masteryIds;
        }
    }
}
