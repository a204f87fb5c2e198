// The namespace Jalrivia.Shared.GameAPIService.TextAPI, imported by the inbox reward views.
namespace Jalrivia.Shared.GameAPIService.TextAPI
{
}
