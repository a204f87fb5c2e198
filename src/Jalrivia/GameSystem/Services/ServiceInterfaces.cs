/*
 * Declares three interfaces with no members, usable only as types.
 */
namespace Jalrivia.GameSystem.Services
{
    public interface ISocialService
    {
    }

    public interface IBreadcrumbsService
    {
    }

    public interface IAttackService
    {
    }
}
