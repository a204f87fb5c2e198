/*
 * Copies one stage data record's id, name, in-game stage name and background music name into a
 * definition object.
 */
namespace Jalrivia.GameSystem.Definitions
{
    using Stage_DAL = Jalrivia.GameSystem.DataAccess.DAL.Stage_DAL;

    public class StageDefinition
    {
        public StageDefinition(Stage_DAL dal)
        {
            Id = dal._id;
            Name = dal.name;
            // InGameName comes from the record's stage field, not from its name field.
            InGameName = dal.stage;
            BGMName = dal.stageBGM;
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public string InGameName { get; set; }

        public string BGMName { get; set; }
    }
}
