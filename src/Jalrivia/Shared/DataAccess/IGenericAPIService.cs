/*
 * Contract for services that report an index endpoint and a base endpoint.
 */
namespace Jalrivia.Shared.DataAccess
{
    public interface IGenericAPIService
    {
        string GetIndexAPIEndpoint();
        string GetBaseAPIEndpoint();
    }
}
