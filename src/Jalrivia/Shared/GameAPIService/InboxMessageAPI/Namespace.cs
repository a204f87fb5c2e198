// The namespace Jalrivia.Shared.GameAPIService.InboxMessageAPI, imported by InboxMessageModel.
namespace Jalrivia.Shared.GameAPIService.InboxMessageAPI
{
}
