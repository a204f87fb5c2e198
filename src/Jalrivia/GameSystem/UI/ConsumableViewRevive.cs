/*
 * A consumable view that, after each new object, preselects a use count of one instead of zero.
 */
namespace Jalrivia.GameSystem.UI
{
    public class ConsumableViewRevive : ConsumableView
    {
        protected override void OnObjectSet()
        {
            base.OnObjectSet();

            UseCount = 1;
        }
    }
}
