// The namespace Jalrivia.GameSystem.Web, imported by InboxMessageController.
namespace Jalrivia.GameSystem.Web
{
}
