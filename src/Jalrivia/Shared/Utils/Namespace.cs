// The namespace Jalrivia.Shared.Utils, imported by NewCharacterDisplayController.
namespace Jalrivia.Shared.Utils
{
}
