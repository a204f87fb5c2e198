// The namespace Jalrivia.Shared.GameAPIService.CoreAPI, imported by AuxiliarResponseData.
namespace Jalrivia.Shared.GameAPIService.CoreAPI
{
}
