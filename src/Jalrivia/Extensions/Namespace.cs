// The namespace Jalrivia.Extensions, imported by the mastery tree views.
namespace Jalrivia.Extensions
{
}
