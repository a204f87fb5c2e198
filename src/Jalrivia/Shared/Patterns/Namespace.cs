// The namespaces Jalrivia.Shared.Patterns and .Observable, imported by AccountInfoView.
namespace Jalrivia.Shared.Patterns.Observable
{
}
