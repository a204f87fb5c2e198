namespace Jalrivia.Shared.DataAccess
{
    /// <summary>
    /// A row of a data table: its key in the table's map and the definition built from it.
    /// </summary>
    public interface DALObject
    {
        object Instantiate();
        object Id();
    }
}
