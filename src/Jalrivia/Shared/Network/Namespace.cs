// The namespace Jalrivia.Shared.Network, imported by BreadcrumbsService.
namespace Jalrivia.Shared.Network
{
}
