/*
 * Empty model that LoadingScreenController creates in Awake and passes to its view.
 */
namespace Jalrivia.GameSystem.Model
{
    public class LoadingScreenModel : BaseModel
    {
    }
}
