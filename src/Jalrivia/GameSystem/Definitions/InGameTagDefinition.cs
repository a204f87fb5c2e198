namespace Jalrivia.GameSystem.Definitions
{
    /// <summary>
    /// The tutorial nodes import this name; no code reads any member of it.
    /// </summary>
    public class InGameTagDefinition
    {
    }
}
