// The namespace Jalrivia.Shared.Logging, imported by the mastery views.
namespace Jalrivia.Shared.Logging
{
}
