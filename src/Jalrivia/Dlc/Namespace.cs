// The namespace Jalrivia.Dlc, imported by BreadcrumbsService.
namespace Jalrivia.Dlc
{
}
