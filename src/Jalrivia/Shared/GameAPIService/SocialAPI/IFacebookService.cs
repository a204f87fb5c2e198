/*
 * Declares an interface with no members, usable only as a type.
 */
namespace Jalrivia.Shared.GameAPIService.SocialAPI
{
	public interface IFacebookService
	{
	}
}
