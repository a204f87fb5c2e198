// The namespace Jalrivia.Shared.GameAPIService.Dlc, imported by BreadcrumbsService.
namespace Jalrivia.Shared.GameAPIService.Dlc
{
}
