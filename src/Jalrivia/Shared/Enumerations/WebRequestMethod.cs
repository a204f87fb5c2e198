/*
 * Names the two HTTP methods, GET and POST, that a request can use.
 */
namespace Jalrivia.Shared.Enumerations
{
    public enum WebRequestMethod
    {
        Get,
        Post
    }
}
